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
    }
}
