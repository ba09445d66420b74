/*
 * Defines the identifiers for the readable and settable properties of an Athena detector, along
 * with two enumerations that describe its power-on self-test and shutdown state. Each
 * AthenaPropertyId member carries a Property attribute with its display text, units, numeric
 * format string and the .NET type its value takes. DataContract, EnumMember and
 * StringEnumConverter make property ids serialize by name in both data-contract and Json.NET
 * output. PostCode holds one self-test outcome per value. ShutdownFlags is a bit mask, so several
 * shutdown causes can be reported at once. Both are used as value types of properties in the first
 * enum.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector.Athena
{
    /// <summary>
    /// Specific characteristics of a detector
    /// </summary>
    [DataContract(Namespace = IdProvider.Ed.Detector.Athena, Name = nameof(AthenaPropertyId))]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum AthenaPropertyId
    {
        /// <summary> Unknown property. </summary>
        [EnumMember]
        Unknown,
        /// <summary>
        /// Members without explicit values count up from Unknown = 0 in declaration order, so
        /// inserting a member shifts the number of every later one; names stay stable in JSON. The
        /// format strings are standard fixed-point formats: "f1" shows one decimal, so 23.46 °C
        /// displays as "23.5", and "f3" shows three, so 3.2996 V displays as "3.300".
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Back board ambient temperature", Units="°C", FormatString = "f1", ValueType = typeof(float))]
        BackBoardAmbientTemperature,
        [EnumMember]
        [Property(DisplayString = "Back board temperature", Units = "°C", FormatString = "f1", ValueType = typeof(float))]
        BackBoardTemperature,
        /// <summary>
        /// The board identifier is read as a 32-bit unsigned integer and has no units or
        /// FormatString.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Back board universally unique identifier", ValueType = typeof(uint))]
        BackBoardUuid,
        [EnumMember]
        [Property(DisplayString = "Back voltage", Units = "Volts", FormatString = "f3", ValueType = typeof(float))]
        BackVoltage,
        [EnumMember]
        [Property(DisplayString = "Can acquire", ValueType = typeof(bool))]
        CanAcquire,
        [EnumMember]
        [Property(DisplayString = "Detector install resolution", Units = "eV", FormatString = "f3", ValueType = typeof(float))]
        DetectorInstallResolution,
        [EnumMember]
        [Property(DisplayString = "Detector serial number", ValueType = typeof(string))]
        DetectorSerialNumber,
        [EnumMember]
        [Property(DisplayString = "Dynamic sensor offset voltage", Units = "Volts", FormatString = "f3", ValueType = typeof(float))]
        DynamicSensorOffsetVoltage,
        /// <summary>
        /// No ValueType is set, unlike its neighbours, so this entry names an action rather than a
        /// stored reading.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Factory reset")]
        FactoryReset,
        [EnumMember]
        [Property(DisplayString = "Firmware version", ValueType = typeof(ushort))]
        FirmwareVersion,
        [EnumMember]
        [Property(DisplayString = "Front board hardware revision", ValueType = typeof(ushort))]
        FrontBoardHardwareRevision,
        /// <summary>
        /// The display strings show the naming rule for voltage rails: P means plus, N means minus
        /// and an inner V stands for the decimal point, so P3V3 is +3.3V and IsolatedN10V is -10V.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Front board +3.3V", Units = "Volts", FormatString = "f3", ValueType = typeof(float))]
        FrontBoardP3V3,
        [EnumMember]
        [Property(DisplayString = "Front board temperature", Units = "°C", FormatString = "f1", ValueType = typeof(float))]
        FrontBoardTemperature,
        [EnumMember]
        [Property(DisplayString = "Front board universally unique identifier", ValueType = typeof(uint))]
        FrontBoardUuid,
        [EnumMember]
        [Property(DisplayString = "Hardware revision", ValueType = typeof(byte))]
        HardwareRevision,
        [EnumMember]
        [Property(DisplayString = "HV enable", ValueType = typeof(bool))]
        HVEnable,
        [EnumMember]
        [Property(DisplayString = "Install resolution", Units = "eV", FormatString = "f3", ValueType = typeof(float))]
        InstallResolution,
        [EnumMember]
        [Property(DisplayString = "Isolated -10V", Units = "Volts", FormatString = "f3", ValueType = typeof(float))]
        IsolatedN10V,
        [EnumMember]
        [Property(DisplayString = "Isolated -5V", Units = "Volts", FormatString = "f3", ValueType = typeof(float))]
        IsolatedN5V,
        [EnumMember]
        [Property(DisplayString = "Isolated -6V", Units = "Volts", FormatString = "f3", ValueType = typeof(float))]
        IsolatedN6V,
        [EnumMember]
        [Property(DisplayString = "Isolated +3.3V", Units = "Volts", FormatString = "f3", ValueType = typeof(float))]
        IsolatedP3V3,
        [EnumMember]
        [Property(DisplayString = "Isolated +5V", Units = "Volts", FormatString = "f3", ValueType = typeof(float))]
        IsolatedP5V,
        [EnumMember]
        [Property(DisplayString = "Isolated +6V", Units = "Volts", FormatString = "f3", ValueType = typeof(float))]
        IsolatedP6V,
        [EnumMember]
        [Property(DisplayString = "Led test", ValueType = typeof(byte))]
        LedTest,
        [EnumMember]
        [Property(DisplayString = "-200V", Units = "Volts", FormatString = "f3", ValueType = typeof(float))]
        N200V,
        [EnumMember]
        [Property(DisplayString = "+24V", Units = "Volts", FormatString = "f3", ValueType = typeof(float))]
        P24V,
        [EnumMember]
        [Property(DisplayString = "+3V", Units = "Volts", FormatString = "f3", ValueType = typeof(float))]
        P3V,
        [EnumMember]
        [Property(DisplayString = "+3.3V", Units = "Volts", FormatString = "f3", ValueType = typeof(float))]
        P3V3,
        [EnumMember]
        [Property(DisplayString = "+5V", Units = "Volts", FormatString = "f3", ValueType = typeof(float))]
        P5V,
        [EnumMember]
        [Property(DisplayString = "Peltier current", Units = "Amps", FormatString = "f3", ValueType = typeof(float))]
        PeltierCurrent,
        [EnumMember]
        [Property(DisplayString = "Peltier enable", ValueType = typeof(bool))]
        PeltierEnable,
        [EnumMember]
        [Property(DisplayString = "Peltier voltage", Units = "Volts", FormatString = "f3", ValueType = typeof(float))]
        PeltierVoltage,
        /// <summary>
        /// The PID configuration and status are structured values from
        /// PropertyParameterTypes.Operation rather than single numbers.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Pid configuration", ValueType = typeof(PropertyParameterTypes.Operation.PIDConfiguration))]
        PidConfiguration,
        [EnumMember]
        [Property(DisplayString = "Pid enable", ValueType = typeof(bool))]
        PidEnable,
        [EnumMember]
        [Property(DisplayString = "Pid status", ValueType = typeof(PropertyParameterTypes.Operation.PIDStatus))]
        PidStatus,
        /// <summary>
        /// The raw result is typed as the byte-backed PostCode below, and PostResultExplanation
        /// carries the matching human-readable text as a separate string property.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "POST result", ValueType = typeof(PostCode))]
        PostResult,
        [EnumMember]
        [Property(DisplayString = "POST result explained", ValueType = typeof(string))]
        PostResultExplanation,
        [EnumMember]
        [Property(DisplayString = "Preset back voltage", Units = "Volts", FormatString = "f3", ValueType = typeof(float))]
        PresetBackVoltage,
        [EnumMember]
        [Property(DisplayString = "Preset peltier voltage", Units = "Volts", FormatString = "f3", ValueType = typeof(float))]
        PresetPeltierVoltage,
        [EnumMember]
        [Property(DisplayString = "Preset ring 1 voltage", Units = "Volts", FormatString = "f3", ValueType = typeof(float))]
        PresetRing1Voltage,
        [EnumMember]
        [Property(DisplayString = "Preset ring N voltage", Units = "Volts", FormatString = "f3", ValueType = typeof(float))]
        PresetRingNVoltage,
        [EnumMember]
        [Property(DisplayString = "Preset sensor offset voltage", Units = "Volts", FormatString = "f3", ValueType = typeof(float))]
        PresetSensorOffsetVoltage,
        [EnumMember]
        [Property(DisplayString = "Preset substrate voltage", Units = "Volts", FormatString = "f3", ValueType = typeof(float))]
        PresetSubstrateVoltage,
        /// <summary>
        /// Uses "f0", unlike the measured SensorTemperature's "f1", so a preset of -25.4 displays
        /// as "-25".
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Preset sensor temperature", Units = "°C", FormatString = "f0", ValueType = typeof(float))]
        PresetSensorTemperature,
        [EnumMember]
        [Property(DisplayString = "Ring 1 voltage", Units = "Volts", FormatString = "f3", ValueType = typeof(float))]
        Ring1Voltage,
        [EnumMember]
        [Property(DisplayString = "Ring N voltage", Units = "Volts", FormatString = "f3", ValueType = typeof(float))]
        RingNVoltage,
        [EnumMember]
        [Property(DisplayString = "Sensor gain enable", ValueType = typeof(bool))]
        SensorGainEnable,
        [EnumMember]
        [Property(DisplayString = "Sensor temperature", Units = "°C", FormatString = "f1", ValueType = typeof(float))]
        SensorTemperature,
        /// <summary>
        /// The ShutdownFlags value may hold several bits OR'ed together, and ShutdownReasons
        /// carries a text form alongside it. The member and the value type share the name
        /// ShutdownFlags but are different things.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Shutdown flags", ValueType = typeof(ShutdownFlags))]
        ShutdownFlags,
        [EnumMember]
        [Property(DisplayString = "Shutdown reasons", ValueType = typeof(string))]
        ShutdownReasons,
        [EnumMember]
        [Property(DisplayString = "Substrate voltage", Units = "Volts", FormatString = "f3", ValueType = typeof(float))]
        SubstrateVoltage,
        [EnumMember]
        [Property(DisplayString = "Voltage reference voltage", Units = "Volts", FormatString = "f3", ValueType = typeof(float))]
        VoltageReferenceVoltage,
        /// <summary>
        /// These entries follow the alphabetical run. Adding new members at the end, as here,
        /// leaves the numeric values of all earlier members unchanged.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Sensor coldest temperature", Units = "°C", FormatString = "f1", ValueType = typeof(float))]
        ColdestSensorTemperature,
        /// <summary>
        /// Holds a collection of HealthCheckLimit entries keyed by this same enum, so each limit
        /// refers to another Athena property such as a voltage or temperature.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Health check limits", ValueType = typeof(System.Collections.ObjectModel.Collection<HealthCheckLimit<AthenaPropertyId>>))]
        HealthCheckLimits,
    }

    /// <summary>
    /// Enumerates the detector POST ResultsofHealthCheck
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32", Justification = "TODO")]
    public enum PostCode : byte
    {
        /// <summary>
        /// Values run 0 through 30 in declaration order and fit in the byte backing type. Any
        /// nonzero value names the failing check. With no StringEnumConverter on this type,
        /// Json.NET writes it as a number unless a converter is supplied elsewhere.
        /// </summary>
        Success = 0,
        NoFrontBoard,
        ADCBack1Failure,
        ADCBack2Failure,
        ADCFront1Failure,
        ADCFront2Failure,
        DACBackRing1Failure,
        DACRingNFailure,
        DACCubeFailure,
        DACPeltierFailure,
        BackBoardAmbientTempOutOfLimits,
        BackBoardTempOutOfLimits,
        FrontBoardTempOutOfLimits,
        HVOutOfLimits,
        Ring1VoltageOutOfLimits,
        RingNVoltageOutOfLimits,
        BackVoltageOutOfLimits,
        P3V3IsolatedOutOfLimits,
        N5VIsolatedOutOfLimits,
        N6VIsolatedOutOfLimits,
        P5VIsolatedOutOfLimits,
        P6VIsolatedOutOfLimits,
        N10VIsolatedOutOfLimits,
        P5VOutOfLimits,
        P24VOutOfLimits,
        P3V3OutOfLimits,
        P3V3FrontOutOfLimits,
        PeltierVoltageOutOfLimits,
        SDDTempOutOfLimits,
        CubeVsssOutOfLimits,
        PeltierCurrentOutOfLimits,
    };


    /// <summary>
    /// Enumerates the shutdown flags
    /// </summary>
    [Flags]
    public enum ShutdownFlags
    {
        /// <summary>
        /// Each member is a single bit from 1 &lt;&lt; 0 up to 1 &lt;&lt; 30. For every name shared
        /// with PostCode, the bit is 1 &lt;&lt; that PostCode value. For example, HVOutOfLimits is
        /// PostCode 13 and flag 8192 = 1 &lt;&lt; 13. FailedToCool takes bit 0, which PostCode uses
        /// for Success. Because the numbers differ, converting between the two enums by casting
        /// does not line up. Combining causes ORs their bits, so FailedToCool | HVOutOfLimits =
        /// 8193.
        /// </summary>
        None = 0,
        FailedToCool = 1,
        NoFrontBoard = 2,
        ADCBack1Failure = 4,
        ADCBack2Failure = 8,
        ADCFront1Failure = 16,
        ADCFront2Failure = 32,
        DACBackRing1Failure = 64,
        DACRingNFailure = 128,
        DACCubeFailure = 256,
        DACPeltierFailure = 512,
        BackBoardAmbientTempOutOfLimits = 1024,
        BackBoardTempOutOfLimits = 2048,
        FrontBoardTempOutOfLimits = 4096,
        HVOutOfLimits = 8192,
        Ring1VoltageOutOfLimits = 16384,
        RingNVoltageOutOfLimits = 32768,
        BackVoltageOutOfLimits = 65536,
        P3V3IsolatedOutOfLimits = 131072,
        N5VIsolatedOutOfLimits = 262144,
        N6VIsolatedOutOfLimits = 524288,
        P5VIsolatedOutOfLimits = 1048576,
        P6VIsolatedOutOfLimits = 2097152,
        N10VIsolatedOutOfLimits = 4194304,
        P5VOutOfLimits = 8388608,
        P24VOutOfLimits = 16777216,
        P3V3OutOfLimits = 33554432,
        P3V3FrontOutOfLimits = 67108864,
        PeltierVoltageOutOfLimits = 134217728,
        SDDTempOutOfLimits = 268435456,
        CubeVsssOutOfLimits = 536870912,
        PeltierCurrentOutOfLimits = 1073741824,
    };
}
