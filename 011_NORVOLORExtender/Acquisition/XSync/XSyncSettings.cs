namespace NORVOLOR.Extender.Acquisition.XSync
{
    /// <summary>
    /// The scan settings of an XSync acquisition.
    /// </summary>
    internal sealed class XSyncSettings : IXSyncSettings
    {
        /// <inheritdoc />
        public XSyncMode SynchronizationMode { get; set; } = XSyncMode.GateAndBeam;

        /// <inheritdoc />
        public int FrameCount { get; set; } = 1;

        /// <inheritdoc />
        public IXSyncRegion AcquisitionRegion { get; } = new XSyncRegion();
    }
}
