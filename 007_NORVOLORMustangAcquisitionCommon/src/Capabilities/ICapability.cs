namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities
{
    /// <summary>
    /// The flags tell the caller in which acquisition states a property may be written.
    /// </summary>
    public interface ICapability
    {
        /// <summary>
        /// Provides information about access mode for this property.
        /// </summary>
        WriteAccess WriteAccess { get; }
    }
}
