namespace NORVOLOR.Extender.Acquisition.Ed
{
    /// <summary>
    /// The time in which an ED acquisition time (a pixel's dwell in maps and linescans) is counted.
    /// </summary>
    public enum EdTimeMode
    {
        /// <summary>Live time: the time the devices were free to count.</summary>
        LiveTime,

        /// <summary>Clock (real) time.</summary>
        ClockTime,

        /// <summary>The beam's dwell, in clock time.</summary>
        Dwell,

        /// <summary>Clock time, the process time setting given by the devices.</summary>
        ProcessTime
    }
}
