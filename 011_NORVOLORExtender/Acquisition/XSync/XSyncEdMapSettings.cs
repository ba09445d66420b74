using NORVOLOR.Extender.Acquisition.Ed;

namespace NORVOLOR.Extender.Acquisition.XSync
{
    /// <summary>
    /// The settings of an XSync ED map acquisition.
    /// </summary>
    internal sealed class XSyncEdMapSettings : IXSyncEdMapSettings
    {
        /// <inheritdoc />
        public IEdSettings EdSettings { get; } = new EdSettings();

        /// <inheritdoc />
        public IEdCapabilities EdCapabilities
        {
            get { return EdHardware.Capabilities; }
        }

        /// <inheritdoc />
        public IXSyncSettings XSyncSettings { get; } = new XSyncSettings();

        /// <inheritdoc />
        public bool AcquireSpectrum { get; set; } = true;
    }
}
