using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DeviceIdentity;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Operation;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Sensor;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Slide;


namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector.xact
{
    /// <summary>
    /// A Flags enum serialised by StringEnumConverter writes combined values as a comma-separated
    /// list of names, so renaming a member changes the serialised text.
    /// </summary>
    [DataContract(Name = "ShutdownFlags", Namespace = "http://schemas.example/saturn/common/ed/detector/xact")]
    [JsonConverter(typeof(StringEnumConverter))]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "Flags", Justification = "Matches name in firmware.  Could change it if I could be bothered to think about another name.")]
    [Flags]
    public enum ShutdownFlags
    {
        /// <summary>
        /// None is zero so that no shutdown reason set compares equal to None; it must not be
        /// combined with other bits.
        /// </summary>
        [EnumMember]
        None = 0x00,

        /// <summary>
        /// Each member is a single bit so several can be reported together; for example POSTFailed
        /// with ADCReadFailed is 0x03.
        /// </summary>
        [EnumMember]
        POSTFailed = 0x01,
        [EnumMember]
        ADCReadFailed = 0x02,
        [EnumMember]
        DACWriteFailed = 0x04,
        [EnumMember]
        TimerQueueOverflow = 0x08,
        [EnumMember]
        SecondaryTemperatureProblem = 0x010,
        [EnumMember]
        PrimaryTemperatureProblem = 0x020,
        [EnumMember]
        UnidentifiedInternalState = 0x040,
        /// <summary>
        /// FailedToCoolNormalMode and FailedToCoolExtendedMode are separate bits, so both can be
        /// reported at once.
        /// </summary>
        [EnumMember]
        FailedToCoolNormalMode = 0x080,
        /// <summary>
        /// +24V is outside the normal operating range
        /// </summary>
        [EnumMember]
        P24VOutOfLimits = 0x0100,
        /// <summary>
        /// -24V is outside the normal operating range
        /// </summary>
        [EnumMember]
        N24VOutOfLimits = 0x0200,
        /// <summary>
        /// +2.5 reference voltage is outside the normal operating range
        /// </summary>
        [EnumMember]
        P2V5RefOutOfLimits = 0x0400,
        /// <summary>
        /// Board temperature 1 is outside the normal operating range
        /// </summary>
        [EnumMember]
        BoardTemp1OutOfLimits = 0x0800,
        /// <summary>
        /// Board temperature 2 is outside the normal operating range
        /// </summary>
        [EnumMember]
        BoardTemp2OutOfLimits = 0x1000,
        /// <summary>
        /// HV is outside the normal operating range
        /// </summary>
        [EnumMember]
        HVOutOfLimits = 0x2000,
        /// <summary>
        /// Back voltage is outside the normal operating range
        /// </summary>
        [EnumMember]
        BackVoltageOutOfLimits = 0x4000,
        /// <summary>
        /// Ring 1 voltage is outside the normal operating range
        /// </summary>
        [EnumMember]
        Ring1VoltageOutOfLimits = 0x8000,
        /// <summary>
        /// Ring N voltage is outside the normal operating range
        /// </summary>
        [EnumMember]
        RingNVoltageOutOfLimits = 0x010000,
        /// <summary>
        /// Substrate voltage is outside the normal operating range
        /// </summary>
        [EnumMember]
        SubstrateVoltageOutOfLimits = 0x020000,
        /// <summary>
        /// Failed to cool over a reasonable time period
        /// </summary>
        [EnumMember]
        FailedToCoolExtendedMode = 0x040000,
    }
}
