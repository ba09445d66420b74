using NORVOLOR.Extender.Acquisition.Ed;

namespace NORVOLOR.Extender.Acquisition.XSync
{
    /// <summary>
    /// The settings of an XSync ED map acquisition.
    /// </summary>
    public interface IXSyncEdMapSettings
    {
        /// <summary>Gets the ED hardware settings.</summary>
        IEdSettings EdSettings { get; }

        /// <summary>Gets what the ED hardware offers.</summary>
        IEdCapabilities EdCapabilities { get; }

        /// <summary>Gets the scan settings.</summary>
        IXSyncSettings XSyncSettings { get; }

        /// <summary>Gets or sets a value indicating whether a sum spectrum is acquired with the map.</summary>
        bool AcquireSpectrum { get; set; }

        /// <summary>
        /// Checks the settings against the hardware and scan.
        /// </summary>
        /// <returns>What is wrong, if anything.</returns>
        ValidationResults Validate();
    }
}
