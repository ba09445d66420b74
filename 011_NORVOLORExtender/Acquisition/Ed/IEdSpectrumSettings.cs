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
    }
}
