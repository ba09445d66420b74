namespace NORVOLOR.Extender.DetectorControl
{
    /// <summary>
    /// Control of one ED detector.
    /// </summary>
    public interface IEdDetectorControl
    {
        /// <summary>Gets the detector's slide.</summary>
        ISlideControl SlideControl { get; }

        /// <summary>Gets the detector's status.</summary>
        IDetectorStatus DetectorStatus { get; }
    }
}
