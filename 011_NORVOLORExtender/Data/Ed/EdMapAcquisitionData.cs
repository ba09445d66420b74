namespace NORVOLOR.Extender.Data.Ed
{
    /// <summary>
    /// The data an ED map acquisition fills.
    /// </summary>
    internal sealed class EdMapAcquisitionData : IEdMapAcquisitionData
    {
        public EdMapAcquisitionData(IEdMap edMap)
        {
            EdMap = edMap;
        }

        /// <inheritdoc />
        public IEdMap EdMap { get; }
    }
}
