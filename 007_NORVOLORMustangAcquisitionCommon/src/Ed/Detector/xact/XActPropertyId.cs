/*
 * Defines the property identifiers of an XAct detector as an enum whose members carry Property
 * attributes: a display string, a value type and, for most numeric values, a format string and
 * units. The same enum is marked for both DataContract and Json.NET serialization, so an
 * identifier travels as its member name, while the explicit numbers fix its integer value. The
 * attached ValueType states what kind of value belongs to each identifier, for example a double
 * for HVVoltage, a bool for PeltierEnable or a PIDStatus for PrimaryPIDStatus.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector.xact
{
    #region Using Directives

    using System.Runtime.Serialization;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DeviceIdentity;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
    using PropertyParameterTypes = NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes;

    #endregion

    /// <summary>
    /// The DataContract name and namespace give this enum its contract identity, so changing either
    /// alters what DataContractSerializer peers expect. StringEnumConverter makes Json.NET write
    /// members by name, so HVEnable is written as "HVEnable" rather than 6. Renaming a member
    /// therefore breaks JSON readers that hold the old name, while renumbering leaves the JSON text
    /// unchanged.
    /// </summary>
    [DataContract(Namespace = "http://devices.example/saturn/common/ed/detector/xact", Name = "XActPropertyId")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum XActPropertyId
    {
        /// <summary>
        /// Unknown is the zero value and so the default of any unset XActPropertyId field or array
        /// element. It is the only member here without a Property attribute.
        /// </summary>
        [EnumMember]
        Unknown = 0,

        /// <summary>
        /// "f1" is the standard fixed-point format with one decimal, so a back voltage of 230.46
        /// formats as "230.5". Other voltages in this enum use "f3" instead, which gives three
        /// decimals.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Back voltage", ValueType = typeof(double), FormatString = "f1", Units = "V")]
        BackVoltage = 1,

        [EnumMember]
        [Property(DisplayString = "Back voltage offset", ValueType = typeof(double), FormatString = "f1", Units = "V")]
        BackVoltageOffset = 2,

        [EnumMember]
        [Property(DisplayString = "Can acquire", ValueType = typeof(bool))]
        CanAcquire = 3,

        /// <summary>
        /// BoardTemperatures is the only identifier whose ValueType is an array. Its single "f1"
        /// format string and °C unit are the only formatting given for all of its elements.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Board temperatures", ValueType = typeof(double[]), FormatString = "f1", Units = "°C")]
        BoardTemperatures = 4,

        [EnumMember]
        [Property(DisplayString = "Extended operating mode enable", ValueType = typeof(bool))]
        ExtendedOperatingModeEnable = 5,

        [EnumMember]
        [Property(DisplayString = "HV enable", ValueType = typeof(bool))]
        HVEnable = 6,

        [EnumMember]
        [Property(DisplayString = "HV voltage", ValueType = typeof(double), FormatString = "f1", Units = "V")]
        HVVoltage = 7,

        [EnumMember]
        [Property(DisplayString = "HV voltage offset", ValueType = typeof(double), FormatString = "f1", Units = "V")]
        HVVoltageOffset = 8,

        /// <summary>
        /// The Property attribute here sets only DisplayString, as it also does for Reset and
        /// SensorCalibrationAutoSet, so no ValueType, format or units can be read from it for these
        /// three members.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Led state")]
        LedState = 9,  // NOTE: type of data not specified

        /// <summary>
        /// The supply rails use "f3", so a -24 V reading of -23.9876 prints as "-23.988", and a
        /// +2.5 V reference of 2.5 prints as "2.500".
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "-24V", ValueType = typeof(double), FormatString = "f3", Units = "V")]
        N24VVoltage = 10,

        /// <summary>
        /// The ValueType is reached through the PropertyParameterTypes alias declared in the using
        /// directives, which also serves the PID, sensor calibration and test pulse types further
        /// down.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Operating state (internal)", ValueType = typeof(PropertyParameterTypes.Operation.OperatingState_Internal))]
        OperatingState_Internal = 11,

        [EnumMember]
        [Property(DisplayString = "+24V", ValueType = typeof(double), FormatString = "f3", Units = "V")]
        P24VVoltage = 12,

        [EnumMember]
        [Property(DisplayString = "+2.5V Reference", ValueType = typeof(double), FormatString = "f3", Units = "V")]
        P2V5RefVoltage = 13,

        [EnumMember]
        [Property(DisplayString = "Peltier enable", ValueType = typeof(bool))]
        PeltierEnable = 14,

        [EnumMember]
        [Property(DisplayString = "Post result", ValueType = typeof(PostCode))]
        PostResult = 15,

        /// <summary>
        /// Every Preset*Voltage member formats with three decimals, even where the matching
        /// measured value, such as BackVoltage or HVVoltage, uses one. A preset of 1.5 therefore
        /// shows as "1.500", while a back voltage of 1.5 shows as "1.5". The preset temperatures
        /// keep "f1", the same as the measured temperatures.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Preset back voltage", ValueType = typeof(double), FormatString = "f3", Units = "V")]
        PresetBackVoltage = 16,

        [EnumMember]
        [Property(DisplayString = "Preset HV voltage", ValueType = typeof(double), FormatString = "f3", Units = "V")]
        PresetHVVoltage = 17,

        [EnumMember]
        [Property(DisplayString = "Preset primary temperature", ValueType = typeof(double), FormatString = "f1", Units = "°C")]
        PresetPrimaryTemperature = 18,

        [EnumMember]
        [Property(DisplayString = "Preset primary voltage", ValueType = typeof(double), FormatString = "f3", Units = "V")]
        PresetPrimaryVoltage = 19,

        [EnumMember]
        [Property(DisplayString = "Preset ring 1 voltage", ValueType = typeof(double), FormatString = "f3", Units = "V")]
        PresetRing1Voltage = 20,

        [EnumMember]
        [Property(DisplayString = "Preset ring N voltage", ValueType = typeof(double), FormatString = "f3", Units = "V")]
        PresetRingNVoltage = 21,

        [EnumMember]
        [Property(DisplayString = "Preset secondary temperature", ValueType = typeof(double), FormatString = "f1", Units = "°C")]
        PresetSecondaryTemperature = 22,

        [EnumMember]
        [Property(DisplayString = "Preset secondary voltage", ValueType = typeof(double), FormatString = "f3", Units = "V")]
        PresetSecondaryVoltage = 23,

        [EnumMember]
        [Property(DisplayString = "Preset substrate voltage", ValueType = typeof(double), FormatString = "f3", Units = "V")]
        PresetSubstrateVoltage = 24,

        /// <summary>
        /// Pressure is given in mBar with one decimal, so 1013.27 formats as "1013.3".
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Pressure", ValueType = typeof(double), FormatString = "f1", Units = "mBar")]
        Pressure = 25,

        [EnumMember]
        [Property(DisplayString = "Pressure sensor enable", ValueType = typeof(bool))]
        PressureSensorEnable = 26,

        [EnumMember]
        [Property(DisplayString = "Primary current", ValueType = typeof(double), FormatString = "f3", Units = "A")]
        PrimaryCurrent = 27,

        /// <summary>
        /// PrimaryPIDConfiguration, PrimaryPIDEnable and PrimaryPIDStatus form a group that the
        /// Secondary PID members mirror further down. Both groups share the PIDConfiguration and
        /// PIDStatus types, so a change to either type affects both loops alike.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Primary PID configuration", ValueType = typeof(PropertyParameterTypes.Operation.PIDConfiguration))]
        PrimaryPIDConfiguration = 28,

        [EnumMember]
        [Property(DisplayString = "Primary PID enable", ValueType = typeof(bool))]
        PrimaryPIDEnable = 29,

        [EnumMember]
        [Property(DisplayString = "Primary PID status", ValueType = typeof(PropertyParameterTypes.Operation.PIDStatus))]
        PrimaryPIDStatus = 30,

        [EnumMember]
        [Property(DisplayString = "Primary voltage", ValueType = typeof(double), FormatString = "f3", Units = "V")]
        PrimaryVoltage = 31,

        [EnumMember]
        [Property(DisplayString = "Primary temperature", ValueType = typeof(double), FormatString = "f1", Units = "°C")]
        PrimaryTemperature = 32,

        /// <summary>
        /// This member has the same name as its ValueType. typeof accepts only a type, so here
        /// ProcessorId resolves to the type and not to this enum member. The same holds for
        /// ShutdownFlags below.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Processor id", ValueType = typeof(ProcessorId))]
        ProcessorId = 33,

        [EnumMember]
        [Property(DisplayString = "Reset command")]
        Reset = 34,  // NOTE: type of data not specified

        /// <summary>
        /// RestoreRate is the only double-valued member with no FormatString or Units.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Restore rate", ValueType = typeof(double))]
        RestoreRate = 35,

        [EnumMember]
        [Property(DisplayString = "Ring 1 voltage", ValueType = typeof(double), FormatString = "f1", Units = "V")]
        Ring1Voltage = 36,

        [EnumMember]
        [Property(DisplayString = "Ring 1 voltage offset", ValueType = typeof(double), FormatString = "f1", Units = "V")]
        Ring1VoltageOffset = 37,

        [EnumMember]
        [Property(DisplayString = "Ring N voltage", ValueType = typeof(double), FormatString = "f1", Units = "V")]
        RingNVoltage = 38,

        [EnumMember]
        [Property(DisplayString = "Ring N voltage offset", ValueType = typeof(double), FormatString = "f1", Units = "V")]
        RingNVoltageOffset = 39,

        [EnumMember]
        [Property(DisplayString = "Secondary current", ValueType = typeof(double), FormatString = "f3", Units = "A")]
        SecondaryCurrent = 40,

        [EnumMember]
        [Property(DisplayString = "Secondary PID configuration", ValueType = typeof(PropertyParameterTypes.Operation.PIDConfiguration))]
        SecondaryPIDConfiguration = 41,

        [EnumMember]
        [Property(DisplayString = "Secondary PID enable", ValueType = typeof(bool))]
        SecondaryPIDEnable = 42,

        [EnumMember]
        [Property(DisplayString = "Secondary PID status", ValueType = typeof(PropertyParameterTypes.Operation.PIDStatus))]
        SecondaryPIDStatus = 43,

        [EnumMember]
        [Property(DisplayString = "Secondary temperature", ValueType = typeof(double), FormatString = "f1", Units = "°C")]
        SecondaryTemperature = 44,

        [EnumMember]
        [Property(DisplayString = "Secondary voltage", ValueType = typeof(double), FormatString = "f3", Units = "V")]
        SecondaryVoltage = 45,

        [EnumMember]
        [Property(DisplayString = "Sensor calibration parameters", ValueType = typeof(PropertyParameterTypes.Sensor.SensorCalibration))]
        SensorCalibration = 46,

        [EnumMember]
        [Property(DisplayString = "Autoset sensor calibration parameters command")]
        SensorCalibrationAutoSet = 47,  // NOTE: type of data not specified

        [EnumMember]
        [Property(DisplayString = "Shutdown flags", ValueType = typeof(ShutdownFlags))]
        ShutdownFlags = 48,

        /// <summary>
        /// SoftwareVersion is carried as a ushort, so it holds a single number from 0 to 65535.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Software version", ValueType = typeof(ushort))]
        SoftwareVersion = 49,

        [EnumMember]
        [Property(DisplayString = "Substrate voltage", ValueType = typeof(double), FormatString = "f3", Units = "V")]
        SubstrateVoltage = 50,

        [EnumMember]
        [Property(DisplayString = "Substrate voltage offset", ValueType = typeof(double), FormatString = "f3", Units = "V")]
        SubstrateVoltageOffset = 51,

        [EnumMember]
        [Property(DisplayString = "Temperature filter enable", ValueType = typeof(bool))]
        TemperatureFilterEnable = 52,

        [EnumMember]
        [Property(DisplayString = "Test pulse amplitude", ValueType = typeof(double), FormatString = "f3", Units = "V")]
        TestPulseAmplitude = 53,

        /// <summary>
        /// TestPulseState is the last member, with value 54, and the values run 1 to 54 with no
        /// gaps. New identifiers added from 55 upward leave every existing number unchanged.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Test pulse state", ValueType = typeof(PropertyParameterTypes.TestPulse.TestPulseState))]
        TestPulseState = 54
    }
}
