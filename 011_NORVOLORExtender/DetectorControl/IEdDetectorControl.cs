namespace NORVOLOR.Extender.DetectorControl
{
    /// <summary>
    /// Control of one ED detector.
    /// </summary>
    public interface IEdDetectorControl
    {
        /// <summary>Gets the detector's slide.</summary>
        ISlideControl SlideControl { get; }

        /// <summary>Gets the detector's shutter, or null if it has none.</summary>
        IShutterControl ShutterControl { get; }

        /// <summary>Gets the detector's cooling.</summary>
        IThermalControl ThermalControl { get; }

        /// <summary>Gets the detector's overload protection.</summary>
        IOverloadControl OverloadControl { get; }

        /// <summary>Gets the detector's status.</summary>
        IDetectorStatus DetectorStatus { get; }
    }
}
