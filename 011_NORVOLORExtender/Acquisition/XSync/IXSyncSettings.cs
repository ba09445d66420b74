namespace NORVOLOR.Extender.Acquisition.XSync
{
    /// <summary>
    /// The scan settings of an XSync acquisition.
    /// </summary>
    public interface IXSyncSettings
    {
        /// <summary>Gets or sets how the scan synchronises the acquisition.</summary>
        XSyncMode SynchronizationMode { get; set; }

        /// <summary>Gets or sets the number of frames scanned, at least one.</summary>
        int FrameCount { get; set; }

        /// <summary>Gets the region scanned.</summary>
        IXSyncRegion AcquisitionRegion { get; }

        /// <summary>Gets the settings of <see cref="XSyncMode.LineSync"/>.</summary>
        ILineSyncSettings LineSync { get; }

        /// <summary>Gets the settings of <see cref="XSyncMode.PixelSync"/> and <see cref="XSyncMode.Master"/>.</summary>
        IPixelSyncSettings SyncSettings { get; }

        /// <summary>Gets or sets the width of the microscope's field in mm, as calibrated.</summary>
        double CalibratedFieldWidthmm { get; set; }
    }

    /// <summary>
    /// The settings of a line-synchronised scan.
    /// </summary>
    public interface ILineSyncSettings
    {
        /// <summary>Gets or sets the scan lines summed into each map line.</summary>
        int BinFactorY { get; set; }

        /// <summary>Gets or sets the scan lines of a frame.</summary>
        int LinesPerFrame { get; set; }

        /// <summary>Gets or sets the dwell of each pixel of a scan line, in µs.</summary>
        double DwellTimeMicroSeconds { get; set; }
    }

    /// <summary>
    /// The settings of a pixel-synchronised (or acquisition-driven) scan.
    /// </summary>
    public interface IPixelSyncSettings
    {
        /// <summary>Gets or sets each pixel's dwell, in µs.</summary>
        double DwellTimeMicroSeconds { get; set; }
    }
}
