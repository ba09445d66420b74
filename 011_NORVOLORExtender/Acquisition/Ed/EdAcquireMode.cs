namespace NORVOLOR.Extender.Acquisition.Ed
{
    /// <summary>
    /// How an ED acquisition is timed and ended.
    /// </summary>
    public enum EdAcquireMode
    {
        /// <summary>The acquisition ends when its real (clock) time reaches the acquisition time.</summary>
        ElapsedTime,

        /// <summary>The acquisition ends when its live time reaches the acquisition time.</summary>
        LiveTime,

        /// <summary>The acquisition integrates frames until their count is reached or it is stopped.</summary>
        Integral,

        /// <summary>Each pixel is counted for the acquisition time, the scan following the detectors.</summary>
        Time,

        /// <summary>The beam steps along a line, each point counted for the acquisition time.</summary>
        XYLinescan,

        /// <summary>The name the harness gives <see cref="ElapsedTime"/>.</summary>
        RealTime = ElapsedTime
    }
}
