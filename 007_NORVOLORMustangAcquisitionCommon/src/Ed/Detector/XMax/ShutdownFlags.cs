using System;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector.XMax
    {
    /// <summary>
    /// Same purpose as the TM3000 ShutdownFlags, but the bit assignments differ; DACWriteFailed is
    /// bit 1 here and bit 2 there. This enum has no DataContract or JSON converter, so any
    /// serialization of it falls back to numbers instead of names.
    /// </summary>
    [Flags]
    public enum ShutdownFlags
        {
        /// <summary>
        /// HasFlag(None) is always true, so compare against None with equality.
        /// </summary>
        None = 0,                            // No flags set
        POSTFailed = (1 << 0),               // The detector failed basic startup tests (bad version, ADC/DAC).
        DACWriteFailed = (1 << 1),           // The detector was shut down due to failure to write an internal DAC (I2C).
        ADCReadFailed = (1 << 2),            // The detector was shut down due to failure to read an internal ADC (I2C).
        UnidentifiedInternalState = (1 << 3),// An unidentified state was requested.
        TimerQueueOverflow = (1 << 4),       // Too many different repeating timers
        /// <summary>
        /// A single FailedToCool bit here, where the TM3000 enum splits it into normal and extended
        /// modes.
        /// </summary>
        FailedToCool = (1 << 5),             // Pre-acquisition cool down failure
        BackVRefOutOfLimits = (1 << 6),      // The detector was shut down due to the back +2.5V Ref not being within limits.
        BackP5V5OutOfLimits = (1 << 7),      // The detector was shut down due to back +5.5V supply not being within limits.
        BackRawP24VOutOfLimits = (1 << 8),   // The detector was shut down due to back unregulated +24V supply not being within limits.
        BackRawN24VOutOfLimits = (1 << 9),   // The detector was shut down due to back unregulated -24V supply not being within limits.
        BackP24VMOutOfLimits = (1 << 10),    // The detector was shut down due to back +24V supply for motor not being within limits.
        BackP11VMOutOfLimits = (1 << 11),    // The detector was shut down due to back +11V supply for motor not being within limits.
        BackP5VMOutOfLimits = (1 << 12),     // The detector was shut down due to back +5V supply for motor not being within limits.
        BackSlideVRefOutOfLimits = (1 << 13),// The detector was shut down due to back +2.5V ref for slide not being within limits.
        BackBoardTempOutOfLimits = (1 << 14),// The detector was shut down due to back board temperature not being within limits.
        BackP24VOutOfLimits = (1 << 15),     // The detector was shut down due to back regulated +24V supply not being within limits.
        BackN24VOutOfLimits = (1 << 16),     // The detector was shut down due to back regulated -24V supply not being within limits.
        BackP5VOutOfLimits = (1 << 17),      // The detector was shut down due to back +5V supply not being within limits.
        BackP5VAOutOfLimits = (1 << 18),     // The detector was shut down due to back analog +5V supply not being within limits.
        BackN5VOutOfLimits = (1 << 19),      // The detector was shut down due to back analog -5V supply not being within limits.
        FrontVRefOutOfLimits = (1 << 20),    // The detector was shut down due to front +2.5V ref not being within limits.
        FrontBoardTempOutOfLimits = (1 << 21),// The detector was shut down due to front board temp sensor not being within limits.
        DetectorTempOutOfLimits = (1 << 22), // The detector was shut down due to detector temp sensor not being within limits.
        /// <summary>
        /// The flags split into back-board checks, then front-board and detector checks, then
        /// sensor bias checks; each one is still its own bit and can be combined with the others.
        /// </summary>
        HVOutOfLimits = (1 << 23),           // The detector was shut down due to HV supply not being within limits
        BackVoltageOutOfLimits = (1 << 24),  // The detector was shut down due to the back voltage not being within limits.
        Ring1VoltageOutOfLimits = (1 << 25), // The detector was shut down due to the ring 1 voltage not being within limits.
        RingNVoltageOutOfLimits = (1 << 26), // The detector was shut down due to the ring N voltage not being within limits.
        /// <summary>
        /// Bits 27 and 28 are the highest used, so only bits 29 and 30 are left before the sign bit
        /// of the underlying int.
        /// </summary>
        SensorOffsetVoltageOutOfLimits= (1 << 27),// The detector was shut down due to the sensor offset voltage not being within limits.
        SensorSupplyVoltageOutOfLimits = (1 << 28), // The detector was shut down due to the sensor supply voltage voltage not being within limits.
        }
    }
