/*
 * One object serves as the scan settings and as both mode-specific settings: LineSync and
 * SyncSettings return this same instance. The two dwell properties are separate explicit
 * implementations, each with its own value, so line and pixel dwell can differ, both starting at
 * 1000 µs.
 */
namespace NORVOLOR.Extender.Acquisition.XSync
{
    /// <summary>
    /// The scan settings of an XSync acquisition.
    /// </summary>
    internal sealed class XSyncSettings : IXSyncSettings, ILineSyncSettings, IPixelSyncSettings
    {
        /// <summary>
        /// Stores the pixel dwell that IPixelSyncSettings.DwellTimeMicroSeconds reads and writes.
        /// </summary>
        private double pixelDwell = 1000;

        /// <inheritdoc />
        public XSyncMode SynchronizationMode { get; set; } = XSyncMode.GateAndBeam;

        /// <inheritdoc />
        public int FrameCount { get; set; } = 1;

        /// <inheritdoc />
        public IXSyncRegion AcquisitionRegion { get; } = new XSyncRegion();

        /// <inheritdoc />
        public ILineSyncSettings LineSync
        {
            get { return this; }
        }

        /// <inheritdoc />
        public IPixelSyncSettings SyncSettings
        {
            get { return this; }
        }

        /// <inheritdoc />
        public double CalibratedFieldWidthmm { get; set; } = 1;

        /// <inheritdoc />
        public int BinFactorY { get; set; } = 1;

        /// <inheritdoc />
        public int LinesPerFrame { get; set; } = 1;

        /// <inheritdoc />
        double ILineSyncSettings.DwellTimeMicroSeconds { get; set; } = 1000;

        /// <inheritdoc />
        double IPixelSyncSettings.DwellTimeMicroSeconds
        {
            get { return pixelDwell; }
            set { pixelDwell = value; }
        }
    }
}
