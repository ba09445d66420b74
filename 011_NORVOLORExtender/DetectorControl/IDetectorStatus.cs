namespace NORVOLOR.Extender.DetectorControl
{
    /// <summary>
    /// The state of an ED detector.
    /// </summary>
    public interface IDetectorStatus
    {
        /// <summary>Gets a description of the detector's state, for a user.</summary>
        string StatusDescription { get; }
    }
}
