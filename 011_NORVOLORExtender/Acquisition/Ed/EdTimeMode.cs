namespace NORVOLOR.Extender.Acquisition.Ed
{
    /// <summary>
    /// The time in which ED data is reported.
    /// </summary>
    public enum EdTimeMode
    {
        /// <summary>Live time: the time the devices were free to count.</summary>
        LiveTime
    }
}
