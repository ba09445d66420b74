/*
 * Defines the property identifiers for Cassandra detectors, along with enums for the values some
 * of those properties hold. Each CassandraPropertyId member carries a Property attribute with
 * display text, units, format and value type. The post code, status flags and LED test mode are
 * themselves data contracts with StringEnumConverter, so they serialize by name. Several readings
 * come in pairs: a raw value such as PostResult or StatusFlags, plus a separate string property
 * explaining it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DeviceIdentity;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector.Cassandra
{
    /// <summary>
    /// Boolean and numeric properties for Cassandra detectors
    /// </summary>
    [DataContract(Namespace = IdProvider.Ed.Detector.Cassandra, Name = nameof(CassandraPropertyId))]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum CassandraPropertyId
    {
        /// <summary>
        /// Unknown is first, so it is 0 and is the value of an uninitialised CassandraPropertyId.
        /// </summary>
        [EnumMember]
        Unknown,
        [EnumMember]
        [Property(DisplayString = "Back board temperature", Units = "Celsius", FormatString = "f1", ValueType = typeof(float))]
        BoardTemperature,
        [EnumMember]
        [Property(DisplayString = "Firmware version", ValueType = typeof(ushort))]
        FirmwareVersion,
        [EnumMember]
        [Property(DisplayString = "Hardware revision", ValueType = typeof(byte))]
        HardwareRevision,
        [EnumMember]
        [Property(DisplayString = "HP temperature voltage", Units = "V", FormatString = "f3", ValueType = typeof(float))]
        HPTemperatureVoltage,
        /// <summary>
        /// HV is formatted with "f0", so a reading of 120.6 V displays as "121".
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "HV", Units = "Volts", FormatString = "f0", ValueType = typeof(float))]
        HV,
        [EnumMember]
        [Property(DisplayString = "Led test mode", ValueType = typeof(CassandraLedTestMode))]
        LedTestMode,
        [EnumMember]
        [Property(DisplayString = "-15V", Units = "Volts", FormatString = "f3", ValueType = typeof(float))]
        N15V,
        [EnumMember]
        [Property(DisplayString = "-5V", Units = "Volts", FormatString = "f3", ValueType = typeof(float))]
        N5V,
        [EnumMember]
        [Property(DisplayString = "+15V", Units = "Volts", FormatString = "f3", ValueType = typeof(float))]
        P15V,
        [EnumMember]
        [Property(DisplayString = "+5V", Units = "Volts", FormatString = "f3", ValueType = typeof(float))]
        P5V,
        [EnumMember]
        [Property(DisplayString = "POST result", ValueType = typeof(CassandraPostCode))]
        PostResult,
        [EnumMember]
        [Property(DisplayString = "POST result explained", ValueType = typeof(string))]
        PostResultExplanation,
        /// <summary>
        /// ProcessorId has its own structured type, while ProcessorUuid is kept as a plain string.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Processor id", ValueType = typeof(ProcessorId))]
        ProcessorId,
        [EnumMember]
        [Property(DisplayString = "Processor uuid", ValueType = typeof(string))]
        ProcessorUuid,
        [EnumMember]
        [Property(DisplayString = "Restore enable", ValueType = typeof(bool))]
        RestoreEnable,
        [EnumMember]
        [Property(DisplayString = "Running app Id", ValueType = typeof(RunningAppId))]
        RunningAppId,
        [EnumMember]
        [Property(DisplayString = "SDD temperature voltage", Units = "V", FormatString = "f3", ValueType = typeof(float))]
        SDDTemperatureVoltage,
        /// <summary>
        /// The flag value is typed as CassandraStatusFlags below, and StatusFlagsExplained holds
        /// its text form.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Status flags", ValueType = typeof(CassandraStatusFlags))]
        StatusFlags,
        [EnumMember]
        [Property(DisplayString = "Status flags explained", ValueType = typeof(string))]
        StatusFlagsExplained,
        [EnumMember]
        [Property(DisplayString = "Reference voltage", Units = "Volts", FormatString = "f3", ValueType = typeof(float))]
        VRef,
    }

    /// <summary>
    /// Enumerates the detector POST ResultsofHealthCheck
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32", Justification = "To match protocol to device")]
    [DataContract(Namespace = IdProvider.Ed.Detector.Cassandra, Name = nameof(CassandraPostCode))]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum CassandraPostCode : byte
    {
        /// <summary>
        /// Success = 0 is the only named value, so any other byte the device reports has no name in
        /// this enum.
        /// </summary>
        [EnumMember]
        Success = 0,
    }

    /// <summary>
    /// Enumerated Cassandra statusflags that match to the protocol ED_PROTOCOL_CASSANDRA_BOOT_ED_BOOT_FLAGS
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32", Justification = "To match protocol to device")]
    [DataContract(Namespace = IdProvider.Ed.Detector.Cassandra, Name = nameof(CassandraStatusFlags))]
    [JsonConverter(typeof(StringEnumConverter))]
    [Flags]
    public enum CassandraStatusFlags : uint
    {
        /// <summary>
        /// Backed by uint. Bits 0 to 8 flag out-of-limits readings, each matching one of the
        /// measured properties above. Bits 9 to 15 have no member. Bits 16 to 19 carry detector
        /// states. For example, VRefOutOfLimits | DORTEMEXDetectorReady = 1 + 65536 * 4 = 262145.
        /// </summary>
        [EnumMember]
        None = 0,
        [EnumMember]
        VRefOutOfLimits = 1,
        [EnumMember]
        N5VOutOfLimits = 2,
        [EnumMember]
        P5VOutOfLimits = 4,
        [EnumMember]
        HVOutOfLimits = 8,
        [EnumMember]
        HPTemperatureVoltageOutOfLimits = 16,
        [EnumMember]
        SDDTemperatureVoltageOutOfLimits = 32,
        [EnumMember]
        N15VOutOfLimits = 64,
        [EnumMember]
        P15VOutOfLimits = 128,
        [EnumMember]
        BoardTemperatureOutOfLimits = 256,
        /// <summary>
        /// 1 &lt;&lt; 16 is 65536, so the four state bits occupy 65536, 131072, 262144 and 524288.
        /// </summary>
        [EnumMember]
        DORTEMEXDetectorOff = 1 << 16,
        [EnumMember]
        DORTEMEXDetectorNotReady = 1 << 17,
        [EnumMember]
        DORTEMEXDetectorReady = 1 << 18,
        [EnumMember]
        DORTEMEXDetectorError = 1 << 19,
    }

    /// <summary>
    /// Defines the LED Test mode for a cassandra
    /// </summary>
    [DataContract(Namespace = IdProvider.Ed.Detector.Cassandra, Name = nameof(CassandraLedTestMode))]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum CassandraLedTestMode
    {
        /// <summary> Unknown </summary>
        [EnumMember]
        Unknown = 0,
        /// <summary>
        /// Unknown and NormalOperation both have the value 0, so a stored 0 matches either member
        /// in comparisons. Red, Green and Amber follow as 1 to 3.
        /// </summary>
        [EnumMember]
        NormalOperation = 0,
        [EnumMember]
        Red = 1,
        [EnumMember]
        Green = 2,
        [EnumMember]
        Amber = 3,
    }
}
