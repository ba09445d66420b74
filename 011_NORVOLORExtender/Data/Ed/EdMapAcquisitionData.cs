namespace NORVOLOR.Extender.Data.Ed
{
    /// <summary>
    /// The data an ED map acquisition fills.
    /// </summary>
    internal sealed class EdMapAcquisitionData : IEdMapAcquisitionData
    {
        public EdMapAcquisitionData(IEdMap edMap, IEdSpectrum edSpectrum)
        {
            EdMap = edMap;
            EdSpectrum = edSpectrum;
        }

        /// <inheritdoc />
        public IEdMap EdMap { get; }

        /// <inheritdoc />
        public IEdSpectrum EdSpectrum { get; }
    }
}
