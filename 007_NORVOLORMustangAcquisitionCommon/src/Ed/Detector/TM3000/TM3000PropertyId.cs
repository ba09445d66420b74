/*
 * Names each property a TM3000 detector exposes. Through the Property attribute, each name gets a
 * display string and, for most, a value type, a fixed-point format and units. Members have no
 * explicit numbers, so they count up from Unknown = 0 in declaration order. Json.NET's
 * StringEnumConverter writes them by name. The DataContract and EnumMember attributes make the
 * data contract serializer do the same, so stored JSON or XML depends on member names rather than
 * positions.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DeviceIdentity;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Operation;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Sensor;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.TestPulse;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector.TM3000
{
    /// <summary>
    /// Because serialization is by name, renaming a member stops previously written data from
    /// reading back. Reordering or inserting members changes the implicit integer values instead:
    /// adding a member before BackVoltage would move it from 1 to 2 for any code that stores or
    /// compares the raw number.
    /// </summary>
    [DataContract(Name = "TM3000PropertyId", Namespace = "http://saturn.example/common/ed/detector/tm3000")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum TM3000PropertyId
    {
        /// <summary>
        /// Zero member and the only one with no Property attribute, so it is also what
        /// default(TM3000PropertyId) and an unset field hold.
        /// </summary>
        [EnumMember]
        Unknown = 0,
        /// <summary>
        /// Format f1 is .NET fixed-point with one decimal, so a back voltage of 152.36 displays as
        /// 152.4; the unit V is kept apart from the formatted number.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Back voltage", FormatString = "f1", Units = "V", ValueType = typeof(double))]
        BackVoltage,
        [EnumMember]
        [Property(DisplayString = "Back voltage offset", FormatString = "f1", Units = "V", ValueType = typeof(double))]
        BackVoltageOffset,
        [EnumMember]
        [Property(DisplayString = "Can acquire", ValueType = typeof(bool))]
        CanAcquire,
        /// <summary>
        /// Unlike the single primary and secondary temperatures, this value type is double[] rather
        /// than double, with one format string and one unit given for the whole array.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Board temperatures", FormatString = "f1", Units = "°C", ValueType = typeof(double[]))]
        BoardTemperatures,
        [EnumMember]
        [Property(DisplayString = "HV enable", ValueType = typeof(bool))]
        HVEnable,
        [EnumMember]
        [Property(DisplayString = "HV voltage", FormatString = "f1", Units = "V", ValueType = typeof(double))]
        HVVoltage,
        [EnumMember]
        [Property(DisplayString = "HV voltage offset", FormatString = "f1", Units = "V", ValueType = typeof(double))]
        HVVoltageOffset,
        /// <summary>
        /// LedState, Reset and SensorCalibrationAutoSet are the only members whose Property
        /// attribute leaves ValueType unset, so code reading ValueType has to allow for these
        /// three.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Led state")]
        LedState,
        /// <summary>
        /// Supply rails use f3, three decimals, so a reading of -24.0512 displays as -24.051.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "-24V", FormatString = "f3", Units = "V", ValueType = typeof(double))]
        N24VVoltage,
        /// <summary>
        /// The member and its value type share the name OperatingState_Internal, as do ProcessorId,
        /// SensorCalibration, ShutdownFlags and TestPulseState further down.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Operating state (internal)", ValueType = typeof(OperatingState_Internal))]
        OperatingState_Internal,
        [EnumMember]
        [Property(DisplayString = "+24V", FormatString = "f3", Units = "V", ValueType = typeof(double))]
        P24VVoltage,
        [EnumMember]
        [Property(DisplayString = "+2.5V Reference", FormatString = "f3", Units = "V", ValueType = typeof(double))]
        P2V5RefVoltage,
        [EnumMember]
        [Property(DisplayString = "Peltier enable", ValueType = typeof(bool))]
        PeltierEnable,
        [EnumMember]
        [Property(DisplayString = "Post result", ValueType = typeof(PostCode))]
        PostResult,
        /// <summary>
        /// Preset back, HV and ring voltages use f3 while the matching measured voltages use f1, so
        /// a preset and a reading of the same rail show different precision; substrate, primary and
        /// secondary use f3 for both.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Preset back voltage", FormatString = "f3", Units = "V", ValueType = typeof(double))]
        PresetBackVoltage,
        [EnumMember]
        [Property(DisplayString = "Preset HV voltage", FormatString = "f3", Units = "V", ValueType = typeof(double))]
        PresetHVVoltage,
        [EnumMember]
        [Property(DisplayString = "Preset primary temperature", FormatString = "f1", Units = "°C", ValueType = typeof(double))]
        PresetPrimaryTemperature,
        [EnumMember]
        [Property(DisplayString = "Preset primary voltage", FormatString = "f3", Units = "V", ValueType = typeof(double))]
        PresetPrimaryVoltage,
        [EnumMember]
        [Property(DisplayString = "Preset ring 1 voltage", FormatString = "f3", Units = "V", ValueType = typeof(double))]
        PresetRing1Voltage,
        [EnumMember]
        [Property(DisplayString = "Preset ring N voltage", FormatString = "f3", Units = "V", ValueType = typeof(double))]
        PresetRingNVoltage,
        [EnumMember]
        [Property(DisplayString = "Preset secondary temperature", FormatString = "f1", Units = "°C", ValueType = typeof(double))]
        PresetSecondaryTemperature,
        [EnumMember]
        [Property(DisplayString = "Preset secondary voltage", FormatString = "f3", Units = "V", ValueType = typeof(double))]
        PresetSecondaryVoltage,
        [EnumMember]
        [Property(DisplayString = "Preset substrate voltage", FormatString = "f3", Units = "V", ValueType = typeof(double))]
        PresetSubstrateVoltage,
        /// <summary>
        /// Pressure is in mBar with one decimal, so 1013.27 displays as 1013.3.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Pressure", FormatString = "f1", Units = "mBar", ValueType = typeof(double))]
        Pressure,
        [EnumMember]
        [Property(DisplayString = "Pressure sensor enable", ValueType = typeof(bool))]
        PressureSensorEnable,
        /// <summary>
        /// Currents are in amperes with three decimals, so 1.23456 displays as 1.235.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Primary current", FormatString = "f3", Units = "A", ValueType = typeof(double))]
        PrimaryCurrent,
        /// <summary>
        /// Each temperature stage has a bool enable plus separate PIDConfiguration and PIDStatus
        /// members; the secondary block below mirrors this primary block member for member.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Primary PID configuration", ValueType = typeof(PIDConfiguration))]
        PrimaryPIDConfiguration,
        [EnumMember]
        [Property(DisplayString = "Primary PID enable", ValueType = typeof(bool))]
        PrimaryPIDEnable,
        [EnumMember]
        [Property(DisplayString = "Primary PID status", ValueType = typeof(PIDStatus))]
        PrimaryPIDStatus,
        [EnumMember]
        [Property(DisplayString = "Primary voltage", FormatString = "f3", Units = "V", ValueType = typeof(double))]
        PrimaryVoltage,
        [EnumMember]
        [Property(DisplayString = "Primary temperature", FormatString = "f1", Units = "°C", ValueType = typeof(double))]
        PrimaryTemperature,
        [EnumMember]
        [Property(DisplayString = "Primary temperature operating tolerance", FormatString = "f1", Units = "°C", ValueType = typeof(double))]
        PrimaryTemperatureOperatingTolerance,
        [EnumMember]
        [Property(DisplayString = "Processor id", ValueType = typeof(ProcessorId))]
        ProcessorId,
        [EnumMember]
        [Property(DisplayString = "Reset command")]
        Reset,
        /// <summary>
        /// RestoreRate is the only double-valued member with neither a format string nor units.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Restore rate", ValueType = typeof(double))]
        RestoreRate,
        [EnumMember]
        [Property(DisplayString = "Ring 1 voltage", FormatString = "f1", Units = "V", ValueType = typeof(double))]
        Ring1Voltage,
        [EnumMember]
        [Property(DisplayString = "Ring 1 voltage offset", FormatString = "f1", Units = "V", ValueType = typeof(double))]
        Ring1VoltageOffset,
        [EnumMember]
        [Property(DisplayString = "Ring N voltage", FormatString = "f1", Units = "V", ValueType = typeof(double))]
        RingNVoltage,
        [EnumMember]
        [Property(DisplayString = "Ring N voltage offset", FormatString = "f1", Units = "V", ValueType = typeof(double))]
        RingNVoltageOffset,
        [EnumMember]
        [Property(DisplayString = "Secondary current", FormatString = "f3", Units = "A", ValueType = typeof(double))]
        SecondaryCurrent,
        [EnumMember]
        [Property(DisplayString = "Secondary PID configuration", ValueType = typeof(PIDConfiguration))]
        SecondaryPIDConfiguration,
        [EnumMember]
        [Property(DisplayString = "Secondary PID enable", ValueType = typeof(bool))]
        SecondaryPIDEnable,
        [EnumMember]
        [Property(DisplayString = "Secondary PID status", ValueType = typeof(PIDStatus))]
        SecondaryPIDStatus,
        [EnumMember]
        [Property(DisplayString = "Secondary temperature", FormatString = "f1", Units = "°C", ValueType = typeof(double))]
        SecondaryTemperature,
        [EnumMember]
        [Property(DisplayString = "Secondary temperature operating tolerance", FormatString = "f1", Units = "°C", ValueType = typeof(double))]
        SecondaryTemperatureOperatingTolerance,
        [EnumMember]
        [Property(DisplayString = "Secondary voltage", FormatString = "f3", Units = "V", ValueType = typeof(double))]
        SecondaryVoltage,
        [EnumMember]
        [Property(DisplayString = "Sensor calibration parameters", ValueType = typeof(SensorCalibration))]
        SensorCalibration,
        [EnumMember]
        [Property(DisplayString = "Autoset sensor calibration parameters command")]
        SensorCalibrationAutoSet,
        [EnumMember]
        [Property(DisplayString = "Shutdown flags", ValueType = typeof(ShutdownFlags))]
        ShutdownFlags,
        /// <summary>
        /// A ushort value type, so the version spans 0 to 65535 and carries no format string.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Software version", ValueType = typeof(ushort))]
        SoftwareVersion,
        [EnumMember]
        [Property(DisplayString = "Substrate voltage", FormatString = "f3", Units = "V", ValueType = typeof(double))]
        SubstrateVoltage,
        [EnumMember]
        [Property(DisplayString = "Substrate voltage offset", FormatString = "f3", Units = "V", ValueType = typeof(double))]
        SubstrateVoltageOffset,
        [EnumMember]
        [Property(DisplayString = "Temperature filter enable", ValueType = typeof(bool))]
        TemperatureFilterEnable,
        /// <summary>
        /// Amplitude is a separate double in volts with three decimals; the on or off state of the
        /// pulse is the next member, with its own TestPulseState value type.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Test pulse amplitude", FormatString = "f3", Units = "V", ValueType = typeof(double))]
        TestPulseAmplitude,
        /// <summary>
        /// Last member, so it has the highest implicit value; new ids appended after it leave every
        /// existing integer value unchanged.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Test pulse state", ValueType = typeof(TestPulseState))]
        TestPulseState
    }
}
