namespace NORVOLOR.Extender.Acquisition.Ed
{
    /// <summary>
    /// The settings of an ED spectrum acquisition.
    /// </summary>
    internal sealed class EdSpectrumSettings : IEdSpectrumSettings
    {
        /// <inheritdoc />
        public IEdSettings EdSettings { get; } = new EdSettings();
    }
}
