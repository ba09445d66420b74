namespace NORVOLOR.Extender.Acquisition.Ed
{
    /// <summary>
    /// The settings of an ED spectrum acquisition.
    /// </summary>
    public interface IEdSpectrumSettings
    {
        /// <summary>
        /// Gets the ED hardware settings.
        /// </summary>
        IEdSettings EdSettings { get; }

        /// <summary>
        /// Gets what the ED hardware offers.
        /// </summary>
        IEdCapabilities EdCapabilities { get; }

        /// <summary>
        /// Gets the scan settings: where the beam is while the spectrum is acquired.
        /// </summary>
        ISpectrumScanSettings ScanSettings { get; }
    }
}
