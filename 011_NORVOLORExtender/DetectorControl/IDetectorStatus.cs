namespace NORVOLOR.Extender.DetectorControl
{
    /// <summary>
    /// The state of an ED detector.
    /// </summary>
    public interface IDetectorStatus
    {
        /// <summary>Gets a value indicating whether the detector can count: inserted, cooled, high voltage and shutter on.</summary>
        bool IsDetectorReady { get; }

        /// <summary>Gets a description of the detector's state, for a user.</summary>
        string StatusDescription { get; }
    }
}
