namespace NORVOLOR.Extender.MonitorControl
{
    /// <summary>
    /// An ED device's count rate and dead time now.
    /// </summary>
    public interface IEdDeviceStatus
    {
        /// <summary>Gets the processed counts per second.</summary>
        int OutputRate { get; }

        /// <summary>Gets the dead time in percent.</summary>
        double DeadTime { get; }
    }
}
