namespace NORVOLOR.Extender.Acquisition.Ed
{
    /// <summary>
    /// The settings of an ED spectrum acquisition.
    /// </summary>
    internal sealed class EdSpectrumSettings : IEdSpectrumSettings
    {
        /// <inheritdoc />
        public IEdSettings EdSettings { get; } = new EdSettings();

        /// <inheritdoc />
        public IEdCapabilities EdCapabilities
        {
            get { return EdHardware.Capabilities; }
        }

        /// <inheritdoc />
        public ISpectrumScanSettings ScanSettings { get; } = new SpectrumScanSettings();
    }
}
