namespace NORVOLOR.Extender.DetectorControl
{
    /// <summary>
    /// The cooling of a detector's sensor.
    /// </summary>
    public enum DetectorOperatingState
    {
        /// <summary>Cooling is off.</summary>
        Standby,

        /// <summary>Cooling down.</summary>
        CoolingDown,

        /// <summary>At working temperature.</summary>
        Operating
    }

    /// <summary>
    /// A detector's shutter.
    /// </summary>
    public enum DetectorShutterState
    {
        /// <summary>Open.</summary>
        Open,

        /// <summary>Closed.</summary>
        Closed,

        /// <summary>Closed by the overload protection.</summary>
        OverLoadClosed,

        /// <summary>Not working.</summary>
        Fault
    }

    /// <summary>
    /// Whether the microscope's low magnification retracts the detector.
    /// </summary>
    public enum LowMagInterlock
    {
        /// <summary>The microscope gives no magnification.</summary>
        NoInformation,

        /// <summary>The interlock is on.</summary>
        Enabled,

        /// <summary>The interlock is off.</summary>
        Disabled
    }
}
