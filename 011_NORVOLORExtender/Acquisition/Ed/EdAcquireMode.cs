namespace NORVOLOR.Extender.Acquisition.Ed
{
    /// <summary>
    /// Which time ends a timed ED acquisition.
    /// </summary>
    public enum EdAcquireMode
    {
        /// <summary>The acquisition ends when its real (clock) time reaches the acquisition time.</summary>
        ElapsedTime,

        /// <summary>The acquisition ends when its live time reaches the acquisition time.</summary>
        LiveTime
    }
}
