namespace NORVOLOR.Extender.Data.Ed
{
    /// <summary>
    /// The data an ED map acquisition fills.
    /// </summary>
    public interface IEdMapAcquisitionData
    {
        /// <summary>
        /// Gets the map.
        /// </summary>
        IEdMap EdMap { get; }

        /// <summary>
        /// Gets the sum spectrum of the map's pixels.
        /// </summary>
        IEdSpectrum EdSpectrum { get; }
    }
}
