/*
 * Lists the XMax detector's properties as enum members with fixed numeric identifiers, tagging
 * most with a Property attribute that gives a display label and, for entries that carry a value,
 * its .NET type, an optional fixed-point format string and unit text. Every member has EnumMember
 * and the type uses Json.NET's StringEnumConverter, so both data-contract and JSON output write
 * members by name, and renaming a member changes the serialized form. Entries with a display
 * string but no ValueType are commands without a payload. The numbers 0 to 83 each appear once,
 * out of declaration order, so a new member needs 84 or above.
 */
using System.Runtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DeviceIdentity;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Operation;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Sensor;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Slide;


namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector.XMax
{
    /// <summary>
    /// Properties supported by the XMax detector
    /// </summary>
    [DataContract(Name = "XMaxPropertyId", Namespace ="http://schemas.example/saturn/common/ed/detector/xmax")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum XMaxPropertyId
    {
        /////////// Common to xact and XMax ////////////////
        [EnumMember]
        Unknown = 0,

        // General info

        [EnumMember]
        [Property(DisplayString = "Detector Serial Number", ValueType = typeof(string))]
        DetectorSerialNumber = 6,
        /// <summary>
        /// FormatString f1 is the .NET fixed-point specifier with one decimal place, so a tube
        /// length of 12.34 would format as 12.3 with the unit text mm beside it.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Detector Tube Length", ValueType = typeof(float), FormatString = "f1", Units = "mm")]
        DetectorTubeLength = 8,
        /// <summary>
        /// Typed as byte, so the revision ranges 0 to 255, whereas FrontBoardHardwareRevision
        /// further down is a ushort.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Hardware Revision", ValueType = typeof(byte))]
        HardwareRevision = 17,
        [EnumMember]
        [Property(DisplayString = "Can acquire", ValueType = typeof(bool))]
        CanAcquire = 4,
        /// <summary>
        /// f0 formats with no decimal places, so a stored 34.2 would format as 34 even though the
        /// float keeps the fraction.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Safe To Vent Temperature", ValueType = typeof(float), FormatString = "f0", Units = "Celsius")]
        SafeToVentTemperature = 52,



        // Detector components

        // HV
        [EnumMember]
        [Property(DisplayString = "HV Enable", ValueType = typeof(bool))]
        HVEnable = 18,
        /// <summary>
        /// f3 gives three decimals, so 1500.5 formats as 1500.500; the switch for the same supply
        /// is the separate HVEnable identifier above.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "HV Voltage", ValueType = typeof(float), FormatString = "f3", Units = "Volts")]
        HVVoltage = 19,

        // Functional Test
        [EnumMember]
        [Property(DisplayString = "Functional Test Enable", ValueType = typeof(bool))]
        FunctionalTestEnable = 16,

        // Peltier
        [EnumMember]
        [Property(DisplayString = "Peltier Enable", ValueType = typeof(bool))]
        PeltierEnable = 28,
        /// <summary>
        /// Identifiers inside a group are neither contiguous nor ordered: Peltier current is 27,
        /// enable 28 and voltage 29, so code must refer to members rather than numeric ranges.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Peltier Voltage", ValueType = typeof(float), FormatString = "f3", Units = "Volts")]
        PeltierVoltage = 29,
        [EnumMember]
        [Property(DisplayString = "Peltier Current", ValueType = typeof(float), FormatString = "f3", Units = "Amps")]
        PeltierCurrent = 27,
        // PID
        [EnumMember]
        [Property(DisplayString = "PID Enable", ValueType = typeof(bool))]
        PIDEnable = 31,
        /// <summary>
        /// ValueType names a structured type rather than a primitive, so this property's value is a
        /// whole PIDConfiguration object, not a single number.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "PID Configuration", ValueType = typeof(PIDConfiguration))]
        PIDConfiguration = 30,
        [EnumMember]
        [Property(DisplayString = "PID Status", ValueType = typeof(PIDStatus))]
        PIDStatus = 32,

        // Slide motor
        [EnumMember]
        [Property(DisplayString = "Slide Power Enable", ValueType = typeof(bool))]
        SlidePowerEnable = 73,
        [EnumMember]
        [Property(DisplayString = "Slide position state", ValueType = typeof(SlidePositionState))]
        SlidePositionState = 72,
        /// <summary>
        /// Stop, drive in and drive out give only a display string and no ValueType, so they are
        /// payload-free commands, unlike SlideDrive below, which carries a SlideDrive value.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Slide stop command")]
        SlideStop = 76,
        [EnumMember]
        [Property(DisplayString = "Slide Drive In command")]
        SlideDriveIn = 66,
        [EnumMember]
        [Property(DisplayString = "Slide Drive Out command")]
        SlideDriveOut = 67,
        [EnumMember]
        [Property(DisplayString = "Slide Drive", ValueType = typeof(SlideDrive))]
        SlideDrive = 65,
        /// <summary>
        /// Speeds, activity and position state each carry their own structured slide type rather
        /// than a primitive.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Slide Speeds", ValueType = typeof(SlideSpeeds))]
        SlideSpeeds = 74,
        [EnumMember]
        [Property(DisplayString = "Slide Activity", ValueType = typeof(SlideActivity))]
        SlideActivity = 61,

        // Sensor
        [EnumMember]
        [Property(DisplayString = "Sensor Supply Voltage", ValueType = typeof(float), FormatString = "f3", Units = "Volts")]
        SensorSupplyVoltage = 55,
        /// <summary>
        /// Same f3 volt formatting as the supply voltage, so 0.5 formats as 0.500.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Sensor Offset Voltage", ValueType = typeof(float), FormatString = "f3", Units = "Volts")]
        SensorOffsetVoltage = 54,
        /// <summary>
        /// The calibration is carried as one SensorCalibration object rather than as separate
        /// numeric properties.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Sensor Calibration", ValueType = typeof(SensorCalibration))]
        SensorCalibration = 53,

        // Temperature

        [EnumMember]
        [Property(DisplayString = "Detector Temperature", ValueType = typeof(float), FormatString = "f1", Units = "Celsius")]
        DetectorTemperature = 7,
        [EnumMember]
        [Property(DisplayString = "Temperature Filter Enable", ValueType = typeof(bool))]
        TemperatureFilterEnable = 79,
        /// <summary>
        /// A uint counter, so it cannot go negative and tops out at 4,294,967,295; no FormatString
        /// or Units is set.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Thermal Cycle Count", ValueType = typeof(uint))]
        ThermalCycleCount = 80,

        /// <summary>
        /// The preset is formatted with f0, whole degrees, while the measured DetectorTemperature
        /// uses f1, so a preset of 20 and a reading of 20.0 look different.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Preset Detector Temperature", ValueType = typeof(float), FormatString = "f0", Units = "Celsius")]
        PresetDetectorTemperature = 36,


        // Voltage

        // Primary voltages

        [EnumMember]
        [Property(DisplayString = "Front Board +2V5 Ref", ValueType = typeof(float), FormatString = "f3", Units = "Volts")]
        FrontBoardP2V5Ref = 13,
        [EnumMember]
        [Property(DisplayString = "Positive 5V", ValueType = typeof(float), FormatString = "f3", Units = "Volts")]
        P5V = 25,
        [EnumMember]
        [Property(DisplayString = "Positive 5VA", ValueType = typeof(float), FormatString = "f3", Units = "Volts")]
        P5VA = 26,
        [EnumMember]
        [Property(DisplayString = "Positive 24V", ValueType = typeof(float), FormatString = "f3", Units = "Volts")]
        P24V = 23,
        /// <summary>
        /// Member names use P for positive and N for negative rails, matching display strings such
        /// as -5V for N5V and -24V for N24V.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "-5V", ValueType = typeof(float), FormatString = "f3", Units = "Volts")]
        N5V = 22,
        [EnumMember]
        [Property(DisplayString = "-24V", ValueType = typeof(float), FormatString = "f3", Units = "Volts")]
        N24V = 20,
        [EnumMember]
        [Property(DisplayString = "Positive 24V Unregulated", ValueType = typeof(float), FormatString = "f3", Units = "Volts")]
        P24VUnregulated = 24,
        [EnumMember]
        [Property(DisplayString = "-24V Unregulated", ValueType = typeof(float), FormatString = "f3", Units = "Volts")]
        N24VUnregulated = 21,
        /// <summary>
        /// A bool switch placed among the voltage readings; it carries no unit or format.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Front Board Supply Enable", ValueType = typeof(bool))]
        FrontBoardSupplyEnable = 14,
        [EnumMember]
        [Property(DisplayString = "Slide +24V", ValueType = typeof(float), FormatString = "f3", Units = "Volts")]
        SlideP24V = 69,
        [EnumMember]
        [Property(DisplayString = "Slide +11V", ValueType = typeof(float), FormatString = "f3", Units = "Volts")]
        SlideP11V = 68,
        [EnumMember]
        [Property(DisplayString = "Slide +5V", ValueType = typeof(float), FormatString = "f3", Units = "Volts")]
        SlideP5V = 71,
        [EnumMember]
        [Property(DisplayString = "Slide +2.5V reference", ValueType = typeof(float), FormatString = "f3", Units = "Volts")]
        SlideP2V5Ref = 70,

        /// <summary>
        /// ushort, so this revision ranges 0 to 65535, wider than the byte HardwareRevision.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Front Board Hardware Revision", ValueType = typeof(ushort))]
        FrontBoardHardwareRevision = 11,
        [EnumMember]
        [Property(DisplayString = "Front Board I2C Enable", ValueType = typeof(bool))]
        FrontBoardI2CEnable = 12,

        /// <summary>
        /// The display text reads Is ULE Type while serialization writes the member name ULEType.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Is ULE Type", ValueType = typeof(bool))]
        ULEType = 81,

        // Alternative voltages for operating mode
        [EnumMember]
        [Property(DisplayString = "Preset Peltier Voltage", ValueType = typeof(float), FormatString = "f3", Units = "Volts")]
        PresetPeltierVoltage = 38,
        /// <summary>
        /// Each Preset voltage pairs with a live reading under its own identifier, for example
        /// PresetHVVoltage 37 with HVVoltage 19 and PresetBackVoltage 35 with BackVoltage 3.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Preset Sensor Supply Voltage", ValueType = typeof(float), FormatString = "f3", Units = "Volts")]
        PresetSensorSupplyVoltage = 42,
        [EnumMember]
        [Property(DisplayString = "Preset Sensor Offset Voltage", ValueType = typeof(float), FormatString = "f3", Units = "Volts")]
        PresetSensorOffsetVoltage = 41,
        [EnumMember]
        [Property(DisplayString = "Preset HV Voltage", ValueType = typeof(float), FormatString = "f3", Units = "Volts")]
        PresetHVVoltage = 37,
        [EnumMember]
        [Property(DisplayString = "Preset Substrate Voltage", ValueType = typeof(float), FormatString = "f3", Units = "Volts")]
        PresetSubstrateVoltage = 43,
        [EnumMember]
        [Property(DisplayString = "Preset Ring 1 Voltage", ValueType = typeof(float), FormatString = "f3", Units = "Volts")]
        PresetRing1Voltage = 39,
        [EnumMember]
        [Property(DisplayString = "Preset Ring N Voltage", ValueType = typeof(float), FormatString = "f3", Units = "Volts")]
        PresetRingNVoltage = 40,
        [EnumMember]
        [Property(DisplayString = "Preset Back Voltage", ValueType = typeof(float), FormatString = "f3", Units = "Volts")]
        PresetBackVoltage = 35,


        // Other voltages
        [EnumMember]
        [Property(DisplayString = "Back Voltage", ValueType = typeof(float), FormatString = "f3", Units = "Volts")]
        BackVoltage = 3,
        /// <summary>
        /// Live ring and substrate readings share the f3 volt format with their Preset
        /// counterparts.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Ring 1 Voltage", ValueType = typeof(float), FormatString = "f3", Units = "Volts")]
        Ring1Voltage = 49,
        [EnumMember]
        [Property(DisplayString = "Ring N Voltage", ValueType = typeof(float), FormatString = "f3", Units = "Volts")]
        RingNVoltage = 50,
        [EnumMember]
        [Property(DisplayString = "Substrate Voltage", ValueType = typeof(float), FormatString = "f3", Units = "Volts")]
        SubstrateVoltage = 78,


        // Slide
        [EnumMember]
        [Property(DisplayString = "Slide statistics", ValueType = typeof(SlideStatistics))]
        SlideStatistics = 75,
        /// <summary>
        /// A command with no ValueType; it sits apart from SlideStatistics, which carries the
        /// SlideStatistics object.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Reset Slide Statistics command")]
        ResetSlideStatistics = 47,
        /// <summary>
        /// The member name SlideCompleteTimeouts differs from its value type, SlideTimeouts.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Slide Complete Timeouts", ValueType = typeof(SlideTimeouts))]
        SlideCompleteTimeouts = 62,
        [EnumMember]
        [Property(DisplayString = "Slide Current Limit", ValueType = typeof(float), FormatString = "f3", Units = "Amps")]
        SlideCurrentLimit = 64,
        /// <summary>
        /// Limit and measured current share units and format, so a limit of 1.2 and a current of
        /// 0.85 format as 1.200 and 0.850 Amps.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Slide Current", ValueType = typeof(float), FormatString = "f3", Units = "Amps")]
        SlideCurrent = 63,

        /// <summary>
        /// Board temperatures use f1 Celsius like DetectorTemperature, though the display strings
        /// differ in capitalisation.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Back board temperature", ValueType = typeof(float), FormatString = "f1", Units = "Celsius")]
        BackBoardTemperature = 2,
        [EnumMember]
        [Property(DisplayString = "Front Board Temperature", ValueType = typeof(float), FormatString = "f1", Units = "Celsius")]
        FrontBoardTemperature = 15,

        // Other stuff
        [EnumMember]
        [Property(DisplayString = "Restore Rate", ValueType = typeof(uint), Units = "rps")]
        RestoreRate = 48,
        [EnumMember]
        [Property(DisplayString = "Software Version", ValueType = typeof(ushort))]
        SoftwareVersion = 77,
        [EnumMember]
        [Property(DisplayString = "Firmware Revision", ValueType = typeof(ushort))]
        FirmwareRevision = 10,

        [EnumMember]
        [Property(DisplayString = "Processor Version", ValueType = typeof(ushort))]
        ProcessorVersion = 45,
        /// <summary>
        /// ProcessorId and RunningAppId carry structured identity types rather than the ushort used
        /// for the version numbers above.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Processor Id", ValueType = typeof(ProcessorId))]
        ProcessorId = 44,
        [EnumMember]
        [Property(DisplayString = "Running App Id", ValueType = typeof(RunningAppId))]
        RunningAppId = 51,

        /// <summary>
        /// Erase, reset and the signal entries below give no ValueType, so they are commands
        /// without a payload.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Erase configuration command")]
        EraseConfiguration = 9,

        [EnumMember]
        [Property(DisplayString = "Reset command")]
        Reset = 46,

        [EnumMember]
        [Property(DisplayString = "Signal Status Events command")]
        SignalStatusEvents = 59,
        /// <summary>
        /// The display text says Simulate Shutdown command, while the member and serialized name is
        /// SignalShutdown.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Simulate Shutdown command")]
        SignalShutdown = 58,
        /// <summary>
        /// ShutdownFlags is a Flags enum, so one value can combine bits: POSTFailed 0x01 with
        /// ADCReadFailed 0x02 gives 0x03, which StringEnumConverter writes as the comma-separated
        /// names.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Shutdown Flags", ValueType = typeof(ShutdownFlags))]
        ShutdownFlags = 56,
        [EnumMember]
        [Property(DisplayString = "Shutdown Reasons", ValueType = typeof(string))]
        ShutdownReasons = 57,
        /// <summary>
        /// PostCode is byte-backed, with Success as 0 and codes 1 to 13 naming the failing check;
        /// the readable text travels separately in PostResultExplanation.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "POST Result", ValueType = typeof(PostCode))]
        PostResult = 33,
        [EnumMember]
        [Property(DisplayString = "POST Result explained", ValueType = typeof(string))]
        PostResultExplanation = 34,

        /////////// Unique from xact ////////////////

        [EnumMember]
        [Property(DisplayString = "Auto-retract enable", ValueType = typeof(bool))]
        AutoretractEnable = 1,
        /// <summary>
        /// A command-style entry with no ValueType despite its event-like name.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Detector overload detected command")]
        DetectorOverloadDetected = 5,
        [EnumMember]
        [Property(DisplayString = "Simulate Windowless", ValueType = typeof(bool))]
        SimulateWindowless = 60,
        /// <summary>
        /// The bake temperatures use double and the unit text °C, unlike the float temperatures
        /// above that use Celsius, so grouping by ValueType or Units separates them.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Bake ready temperature", ValueType = typeof(double), FormatString = "f1", Units = "°C")]
        BakeReadyTemperature = 83,
        /// <summary>
        /// Its identifier 82 is lower than BakeReadyTemperature's 83 though declared after it.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Bake abort temperature", ValueType = typeof(double), FormatString = "f1", Units = "°C")]
        BakeAbortTemperature = 82,
    }
}
