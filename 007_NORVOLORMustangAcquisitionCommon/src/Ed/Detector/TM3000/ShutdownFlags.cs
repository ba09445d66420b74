using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector.TM3000
        {
    /// <summary>
    /// Each member is one bit, so several shutdown reasons can be reported together and tested with
    /// HasFlag or a mask; for example ADCReadFailed plus HVOutOfLimits gives 2 + 8192 = 8194. The
    /// bit positions are not the same as in the XMax ShutdownFlags enum, so a raw value must be
    /// read with the enum for its own detector.
    /// </summary>
    [DataContract(Name = "ShutdownFlags", Namespace = "http://saturn.example/common/ed/detector/tm3000")]
    [SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "Flags", Justification = "Matches name in firmware.  Could change it if I could be bothered to think about another name.")]
    [JsonConverter(typeof(StringEnumConverter))]
    [Flags]
    public enum ShutdownFlags
        {
        /// <summary>
        /// Zero means no reason is recorded; HasFlag(None) is always true, so test for it with
        /// equality instead.
        /// </summary>
        [EnumMember]
        None = 0,                            // No flags set
        /// <summary>
        /// Through StringEnumConverter a combined value is written as a comma-separated list of
        /// names, so renaming a member changes the JSON text already stored or sent.
        /// </summary>
        [EnumMember]
        POSTFailed = (1 << 0),                   // The detector failed basic startup tests (bad version, ADC/DAC).
        [EnumMember]
        ADCReadFailed = (1 << 1),                // The detector was shut down due to failure to read an internal ADC (I2C).
        [EnumMember]
        DACWriteFailed = (1 << 2),               // The detector was shut down due to failure to write an internal DAC (I2C).
        [EnumMember]
        TimerQueueOverflow = (1 << 3),           // Too many different repeating timers
        [EnumMember]
        SecondaryTemperatureProblem = (1 << 4),  // The detector was shut down due to a problem with the secondary (bottom) peltier module temperature.
        [EnumMember]
        PrimaryTemperatureProblem = (1 << 5),    // The detector was shut down due to a problem with the primary (top) peltier module temperature.
        [EnumMember]
        UnidentifiedInternalState = (1 << 6),    // An unidentified state was requested.
        [EnumMember]
        FailedToCoolNormalMode = (1 << 7),       // Pre-acquisition cool down failure
        [EnumMember]
        P24VOutOfLimits = (1 << 8),              // The detector was shut down due to the +24V not being within limits.
        [EnumMember]
        N24VOutOfLimits = (1 << 9),              // The detector was shut down due to the -24V not being within limits.
        [EnumMember]
        P2V5RefOutOfLimits = (1 << 10),          // The detector was shut down due to the +2.5V ref not being within limits.
        [EnumMember]
        BoardTemp1OutOfLimits = (1 << 11),       // The detector was shut down due to board temp sensor 1 not being within limits.
        [EnumMember]
        BoardTemp2OutOfLimits = (1 << 12),       // The detector was shut down due to board temp sensor 2 not being within limits.
        [EnumMember]
        HVOutOfLimits = (1 << 13),               // The detector was shut down due to HV supply not being within limits.
        [EnumMember]
        BackVoltageOutOfLimits = (1 << 14),      // The detector was shut down due to the back voltage not being within limits.
        [EnumMember]
        Ring1VoltageOutOfLimits = (1 << 15),     // The detector was shut down due to the ring 1 voltage not being within limits.
        [EnumMember]
        RingNVoltageOutOfLimits = (1 << 16),     // The detector was shut down due to the ring N voltage not being within limits.
        [EnumMember]
        SubstrateVoltageOutOfLimits = (1 << 17), // The detector was shut down due to the substrate voltage not being within limits.
        /// <summary>
        /// The highest bit used here is 18, so every value fits in a 32-bit int; new bits may go up
        /// to 30 before reaching the sign bit.
        /// </summary>
        [EnumMember]
        FailedToCoolExtendedMode = (1 << 18),    // Pre-acquisition cool down failure (extended mode).
        }
    }
