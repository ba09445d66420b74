using System.Runtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Operation;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Slide;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector.Hyperion
{
    /// <summary>
    /// Enumeration of Hyperion module property identifiers.
    /// </summary>
    [DataContract(Namespace = @"http://instrumentvendor.example/saturn/common/ed/detector/hyperion")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum HyperionPropertyId
    {
        /// <summary>Unknown identifier, included for compatibility with older versions.</summary>
        [EnumMember]
        Unknown = 0,

        /// <summary>Read/Write flag for advanced debugging misc messages.</summary>
        [EnumMember]
        [Property(DisplayString = @"Advanced debug enabled - misc", ValueType = typeof(bool))]
        AdvancedDebugingEnabledMisc,

        /// <summary>Read/Write flag for advanced debugging motion messages.</summary>
        [EnumMember]
        [Property(DisplayString = @"Advanced debug enabled - Motion", ValueType = typeof(bool))]
        AdvancedDebugingEnabledMotion,

        /// <summary>Read/Write flag for advanced debugging temperature messages.</summary>
        [EnumMember]
        [Property(DisplayString = @"Advanced debug enabled - Temperature", ValueType = typeof(bool))]
        AdvancedDebugingEnabledTemp,

        /// <summary>Read-only hardware revision byte of the analogue board.</summary>
        [EnumMember]
        [Property(DisplayString = @"Analogue board hardware revision", ValueType = typeof(byte))]
        AnalogueBoardHardwareRevision,

        /// <summary>Analogue board +3.3V voltage in volts.</summary>
        [EnumMember]
        [Property(DisplayString = @"Analogue board +3.3V voltage", Units = @"Volts", FormatString = @"f3", ValueType = typeof(float))]
        AnalogueBoardP3V3Voltage,

        /// <summary>Analogue board positive 5V regulated DC rail voltage in volts.</summary>
        [EnumMember]
        [Property(DisplayString = @"Analogue board +5V regulated DC voltage", Units = @"Volts", FormatString = @"f3", ValueType = typeof(float))]
        AnalogueBoard5VRegulatedDC,

        /// <summary>Analogue board temperature in degrees Celsius.</summary>
        [EnumMember]
        [Property(DisplayString = @"Analogue board temperature", Units = @"°C", FormatString = @"f0", ValueType = typeof(float))]
        AnalogueBoardTemperature,

        /// <summary>Back voltage in volts.</summary>
        [EnumMember]
        [Property(DisplayString = @"Back voltage", Units = @"Volts", FormatString = @"f3", ValueType = typeof(float))]
        BackVoltage,

        /// <summary>Indicates if the BSE test LED is available.</summary>
        [EnumMember]
        [Property(DisplayString = @"Bse test available", ValueType = typeof(bool))]
        BseTestAvailable,

        /// <summary>Read/Write flag controlling automatic mode of BSE test LED.</summary>
        [EnumMember]
        [Property(DisplayString = @"Bse test led auto mode", ValueType = typeof(bool))]
        BseTestLedAutoMode,

        /// <summary>Read/Write current state of the BSE test LED.</summary>
        [EnumMember]
        [Property(DisplayString = @"Bse test led state", ValueType = typeof(bool))]
        BseTestLedState,

        /// <summary>Firmware build date and time string.</summary>
        [EnumMember]
        [Property(DisplayString = @"F/W build date and time", ValueType = typeof(string))]
        BuildDateTime,

        /// <summary>Flag indicating whether acquisition may be performed.</summary>
        [EnumMember]
        [Property(DisplayString = @"Can acquire", ValueType = typeof(bool))]
        CanAcquire,

        /// <summary>Read/Write motor direction byte.</summary>
        [EnumMember]
        [Property(DisplayString = @"Motor direction", ValueType = typeof(byte))]
        DebugLinMotorDir,

        /// <summary>Read/Write motor duty cycle (unsigned 16-bit).</summary>
        [EnumMember]
        [Property(DisplayString = @"Motor Duty Cycle", ValueType = typeof(ushort))]
        DebugLinMotorDutyCycle,

        /// <summary>Read/Write flag to enable the motor.</summary>
        [EnumMember]
        [Property(DisplayString = @"Enable Motor", ValueType = typeof(bool))]
        DebugLinMotorEnable,

        /// <summary>Read-only end stop 0 state.</summary>
        [EnumMember]
        [Property(DisplayString = @"endStop0", ValueType = typeof(bool))]
        DebugLinMotorEndStop0Get,

        /// <summary>Read-only end stop 1 state.</summary>
        [EnumMember]
        [Property(DisplayString = @"endStop1", ValueType = typeof(bool))]
        DebugLinMotorEndStop1Get,

        /// <summary>Read-only end stop 2 state.</summary>
        [EnumMember]
        [Property(DisplayString = @"endStop2", ValueType = typeof(bool))]
        DebugLinMotorEndStop2Get,

        /// <summary>Detector serial number (read-only string).</summary>
        [EnumMember]
        [Property(DisplayString = @"Detector serial number", ValueType = typeof(string))]
        DetectorSerialNumber,

        /// <summary>Read/Write flag to disable Peltier during retraction.</summary>
        [EnumMember]
        [Property(DisplayString = @"Disable Peltier when retracting", ValueType = typeof(bool))]
        DisablePeltierOnRetract,

        /// <summary>Factory reset action (perform request).</summary>
        [EnumMember]
        [Property(DisplayString = @"Factory reset")]
        FactoryReset,

        /// <summary>Firmware version (unsigned 16-bit).</summary>
        [EnumMember]
        [Property(DisplayString = @"Firmware version", ValueType = typeof(ushort))]
        FirmwareVersion,

        /// <summary>Read/Write hardware revision byte.</summary>
        [EnumMember]
        [Property(DisplayString = @"Hardware revision", ValueType = typeof(byte))]
        HardwareRevision,

        /// <summary>Read-only Hyperion head part number string.</summary>
        [EnumMember]
        [Property(DisplayString = @"Head part number", ValueType = typeof(string))]
        HeadPartNumber,

        /// <summary>Read-only heater duty cycle in percent.</summary>
        [EnumMember]
        [Property(DisplayString = @"Heater Duty Cycle", Units = @"%", ValueType = typeof(byte))]
        HeaterDutyCycle,

        /// <summary>Read-only flag indicating HV enabled state.</summary>
        [EnumMember]
        [Property(DisplayString = @"HV enable", ValueType = typeof(bool))]
        HVEnable,

        /// <summary>Read-only HV voltage in volts.</summary>
        [EnumMember]
        [Property(DisplayString = @"HV voltage", Units = @"Volts", FormatString = @"f3", ValueType = typeof(float))]
        HVVoltage,

        /// <summary>Read/Write flag enabling I2C polling for analogue measurement.</summary>
        [EnumMember]
        [Property(DisplayString = @"Enable/Disable I2C Polling Analogue", ValueType = typeof(bool))]
        I2CPollingEnable,

        /// <summary>Initiate linear motor position test (logs to file).</summary>
        [EnumMember]
        [Property(DisplayString = @"test linMotor position (logs to file)")]
        LinMotorPositionTest,

        /// <summary>Read/Write flag enabling the N10V supply.</summary>
        [EnumMember]
        [Property(DisplayString = @"N10 power enable", ValueType = typeof(bool))]
        N10VAEnable,

        /// <summary>Read/Write number of cycles for linear motor test.</summary>
        [EnumMember]
        [Property(DisplayString = @"number of cycles for test linMotor")]
        NumLinearTestCycles,

        /// <summary>Read-only measured Peltier current in amps.</summary>
        [EnumMember]
        [Property(DisplayString = @"Peltier current", Units = @"Amps", FormatString = @"f3", ValueType = typeof(float))]
        PeltierCurrent,

        /// <summary>Flag to enable/disable Peltier operation.</summary>
        [EnumMember]
        [Property(DisplayString = @"Peltier enable", ValueType = typeof(bool))]
        PeltierEnable,

        /// <summary>Peltier target voltage in volts.</summary>
        [EnumMember]
        [Property(DisplayString = @"Peltier target voltage", Units = @"Volts", FormatString = @"f3", ValueType = typeof(float))]
        PeltierTargetVoltage,

        /// <summary>Read-only measured Peltier voltage in volts.</summary>
        [EnumMember]
        [Property(DisplayString = @"Peltier voltage", Units = @"Volts", FormatString = @"f3", ValueType = typeof(float))]
        PeltierVoltage,

        /// <summary>Read/Write cooling PID configuration.</summary>
        [EnumMember]
        [Property(DisplayString = @"PID configuration (cooling)", ValueType = typeof(PIDConfiguration))]
        PIDConfiguration_Cooling,

        /// <summary>Read/Write heating PID configuration.</summary>
        [EnumMember]
        [Property(DisplayString = @"PID configuration (heating)", ValueType = typeof(PIDConfiguration))]
        PIDConfiguration_Heating,

        /// <summary>Read/Write motion PID configuration.</summary>
        [EnumMember]
        [Property(DisplayString = @"PID configuration (motion)", ValueType = typeof(PIDConfiguration))]
        PIDConfiguration_Motion,

        /// <summary>Read/Write flag to enable PID processing.</summary>
        [EnumMember]
        [Property(DisplayString = @"PID enable", ValueType = typeof(bool))]
        PIDEnable,

        /// <summary>PID processing frequency.</summary>
        [EnumMember]
        [Property(DisplayString = @"PID frequency (multiple of 10ms)", ValueType = typeof(uint))]
        PIDFrequency,

        /// <summary>Read-only PID controller status.</summary>
        [EnumMember]
        [Property(DisplayString = @"PID status", ValueType = typeof(PIDStatus))]
        PIDStatus,

        /// <summary>Action to poll motion data and log to file.</summary>
        [EnumMember]
        [Property(DisplayString = @"Poll motion data (position, speed, dutyCycle) and logs to file (report area)")]
        PollMotion,

        /// <summary>Action to poll sensor temperature (logged via log4net).</summary>
        [EnumMember]
        [Property(DisplayString = @"Poll sensor temperature - output via log4net")]
        PollSensorTemp,

        /// <summary>Read-only POST result code.</summary>
        [EnumMember]
        [Property(DisplayString = @"POST result", ValueType = typeof(PostCode))]
        PostResult,

        /// <summary>POST result from list (descriptive string).</summary>
        [EnumMember]
        [Property(DisplayString = @"POST result list", ValueType = typeof(string))]
        PostResultFromList,

        /// <summary>POST result explanation string.</summary>
        [EnumMember]
        [Property(DisplayString = @"POST result explained", ValueType = typeof(string))]
        PostResultExplanation,

        /// <summary>Power board -10VA voltage in volts.</summary>
        [EnumMember]
        [Property(DisplayString = @"Power board -10VA voltage", Units = @"Volts", FormatString = @"f3", ValueType = typeof(float))]
        PowerBoardN10VAVoltage,

        /// <summary>Power board -6VA voltage in volts.</summary>
        [EnumMember]
        [Property(DisplayString = @"Power board -6VA voltage", Units = @"Volts", FormatString = @"f3", ValueType = typeof(float))]
        PowerBoardN6VAVoltage,

        /// <summary>Power board +6VA voltage in volts.</summary>
        [EnumMember]
        [Property(DisplayString = @"Power board +6VA voltage", Units = @"Volts", FormatString = @"f3", ValueType = typeof(float))]
        PowerBoardP6VAVoltage,

        /// <summary>Power board temperature in degrees Celsius.</summary>
        [EnumMember]
        [Property(DisplayString = @"Power board temperature", Units = @"°C", FormatString = @"f0", ValueType = typeof(float))]
        PowerBoardTemperature,

        /// <summary>External ADC 2V5 reference.</summary>
        [EnumMember]
        [Property(DisplayString = @"External ADC 2V5 reference", Units = @"Volts", FormatString = @"f0", ValueType = typeof(float))]
        PowerBoardExt2V5ADCRef,

        /// <summary>Supply 5V Logic Supply</summary>
        [EnumMember]
        [Property(DisplayString = @"Power board 5V Logic Supply", Units = @"Volts", FormatString = @"f0", ValueType = typeof(float))]
        PowerBoard5VLogicSupply,

        /// <summary>Preset back voltage in volts.</summary>
        [EnumMember]
        [Property(DisplayString = @"Preset back voltage", Units = @"Volts", FormatString = @"f0", ValueType = typeof(float))]
        PresetBackVoltage,

        /// <summary>Read/Write preset pressure threshold in mbar.</summary>
        [EnumMember]
        [Property(DisplayString = @"Preset Pressure Threshold", Units = @"mbar", FormatString = @"f4", ValueType = typeof(float))]
        PresetPressureThreshold,

        /// <summary>Preset ring 1 voltage in volts.</summary>
        [EnumMember]
        [Property(DisplayString = @"Preset Ring 1 voltage", Units = @"Volts", FormatString = @"f0", ValueType = typeof(float))]
        PresetRing1Voltage,

        /// <summary>Preset ring N voltage in volts.</summary>
        [EnumMember]
        [Property(DisplayString = @"Preset Ring N voltage", Units = @"Volts", FormatString = @"f0", ValueType = typeof(float))]
        PresetRingNVoltage,

        /// <summary>Preset sensor 1 offset voltage in volts.</summary>
        [EnumMember]
        [Property(DisplayString = @"Preset sensor 1 offset voltage", Units = @"Volts", FormatString = @"f3", ValueType = typeof(float))]
        PresetSensor1OffsetVoltage,

        /// <summary>Preset sensor 2 offset voltage in volts.</summary>
        [EnumMember]
        [Property(DisplayString = @"Preset sensor 2 offset voltage", Units = @"Volts", FormatString = @"f3", ValueType = typeof(float))]
        PresetSensor2OffsetVoltage,

        /// <summary>Preset substrate voltage in volts.</summary>
        [EnumMember]
        [Property(DisplayString = @"Preset substrate voltage", Units = @"Volts", FormatString = @"f3", ValueType = typeof(float))]
        PresetSubstrateVoltage,

        /// <summary>Read-only pressure value in mbar.</summary>
        [EnumMember]
        [Property(DisplayString = @"Pressure value", Units = @"mbar", ValueType = typeof(float))]
        Pressure,

        /// <summary>Pressure calibration at air action (performs air pressure offset adjustment).</summary>
        [EnumMember]
        [Property(DisplayString = @"Pressure Calibration at air")]
        PressureAirCalibration,

        /// <summary>Vacuum adjustment performs sensor offset adjustment while under vacuum.</summary>
        [EnumMember]
        [Property(DisplayString = @"Vacuum adjustment")]
        VacuumAdjustment,

        /// <summary>Read/Write atmospheric pressure for calibration in mbar.</summary>
        [EnumMember]
        [Property(DisplayString = @"Atmospheric pressure for calibration", Units = @"mbar", FormatString = @"f4", ValueType = typeof(float))]
        PressureAtmospheric,

        /// <summary>Action to obtain the pressure value through RS232.</summary>
        [EnumMember]
        [Property(DisplayString = @"Get Pressure value through RS232")]
        GetPressureRS232,

        /// <summary>Pressure value via RS232.</summary>
        [EnumMember]
        [Property(DisplayString = @"Pressure value (RS232)", Units = @"mbar", ValueType = typeof(float))]
        PressureRS232,

        /// <summary>Pressure value raw in volts.</summary>
        [EnumMember]
        [Property(DisplayString = @"Pressure value Raw", Units = @"Volts", FormatString = @"f3", ValueType = typeof(float))]
        PressureRaw,

        /// <summary>Read/Write flag enabling the pressure sensor.</summary>
        [EnumMember]
        [Property(DisplayString = @"Pressure sensor enable", ValueType = typeof(bool))]
        PressureSensorEnable,

        /// <summary>Read-only pressure threshold in mbar.</summary>
        [EnumMember]
        [Property(DisplayString = @"Pressure threshold", Units = @"mbar", ValueType = typeof(float))]
        PressureThreshold,

        /// <summary>Ring 1 voltage in volts.</summary>
        [EnumMember]
        [Property(DisplayString = @"Ring 1 voltage", Units = @"Volts", FormatString = @"f3", ValueType = typeof(float))]
        Ring1Voltage,

        /// <summary>Ring N voltage in volts.</summary>
        [EnumMember]
        [Property(DisplayString = @"Ring N voltage", Units = @"Volts", FormatString = @"f3", ValueType = typeof(float))]
        RingNVoltage,

        /// <summary>Sensor 1 offset voltage in volts.</summary>
        [EnumMember]
        [Property(DisplayString = @"Sensor 1 offset voltage", Units = @"Volts", FormatString = @"f3", ValueType = typeof(float))]
        Sensor1OffsetVoltage,

        /// <summary>Sensor 2 offset voltage in volts.</summary>
        [EnumMember]
        [Property(DisplayString = @"Sensor 2 offset voltage", Units = @"Volts", FormatString = @"f3", ValueType = typeof(float))]
        Sensor2OffsetVoltage,

        /// <summary>Sensor temperature in degrees Celsius.</summary>
        [EnumMember]
        [Property(DisplayString = @"Sensor temperature", Units = @"°C", FormatString = @"f1", ValueType = typeof(float))]
        SensorTemperature,

        /// <summary>Coldest sensor temperature in degrees Celsius.</summary>
        [EnumMember]
        [Property(DisplayString = @"Sensor temperature (coldest)", Units = @"°C", FormatString = @"f1", ValueType = typeof(float))]
        SensorTemperatureColdest,

        /// <summary>Shutdown reasons flags.</summary>
        [EnumMember]
        [Property(DisplayString = @"Shutdown flags", ValueType = typeof(ShutdownFlags))]
        ShutdownFlags,

        /// <summary>Shutdown reasons string (descriptive).</summary>
        [EnumMember]
        [Property(DisplayString = @"Shutdown reasons", ValueType = typeof(string))]
        ShutdownReasons,

        /// <summary>Action to simulate shutdown condition.</summary>
        [EnumMember]
        [Property(DisplayString = @"Simulate shutdown condition")]
        SimulateShutdown,

        /// <summary>Current slide activity flag.</summary>
        [EnumMember]
        [Property(DisplayString = @"Slide activity", ValueType = typeof(SlideActivity))]
        SlideActivity,

        /// <summary>Action to clear soft stop position.</summary>
        [EnumMember]
        [Property(DisplayString = @"Slide clear soft stop position")]
        SlideClearSoftStopPosition,

        /// <summary>Action to drive slide in.</summary>
        [EnumMember]
        [Property(DisplayString = @"Slide drive in")]
        SlideDriveIn,

        /// <summary>Action to drive slide out.</summary>
        [EnumMember]
        [Property(DisplayString = @"Slide drive out")]
        SlideDriveOut,
        /// <summary>Slide encoder step size in micrometers.</summary>
        [EnumMember]
        [Property(DisplayString = @"Slide encoder step size", Units = @"µm", FormatString = @"f3", ValueType = typeof(double))]
        SlideEncoderStepSize,

        /// <summary>Read-only flag indicating whether slide homing is allowed.</summary>
        [EnumMember]
        [Property(DisplayString = @"Slide homing allowed", ValueType = typeof(bool))]
        SlideHomingAllowed,

        /// <summary>Read-only flag indicating whether slide insertion is allowed.</summary>
        [EnumMember]
        [Property(DisplayString = @"Slide insertion allowed", ValueType = typeof(bool))]
        SlideInsertionAllowed,

        /// <summary>Slide position in mm as measured by the encoder.</summary>
        [EnumMember]
        [Property(DisplayString = @"Slide position", Units = @"mm", FormatString = @"f3", ValueType = typeof(double))]
        SlidePosition,

        /// <summary>Current slide position state.</summary>
        [EnumMember]
        [Property(DisplayString = @"Slide position state", ValueType = typeof(SlidePositionState))]
        SlidePositionState,

        /// <summary>Read-only flag indicating whether slide retraction is allowed.</summary>
        [EnumMember]
        [Property(DisplayString = @"Slide retraction allowed", ValueType = typeof(bool))]
        SlideRetractionAllowed,

        /// <summary>Action to moves the Detector to the new <see cref="SlideSoftStopPosition"/>.</summary>
        [EnumMember]
        [Property(DisplayString = @"Slide set soft stop position")]
        SlideSetSoftStopPosition,

        /// <summary>Stored soft stop position in mm.</summary>
        [EnumMember]
        [Property(DisplayString = @"Soft stop position", FormatString = @"f3", Units = @"mm", ValueType = typeof(double))]
        SlideSoftStopPosition,

        /// <summary>Action to stop slide motion and clear soft-stop.</summary>
        [EnumMember]
        [Property(DisplayString = @"Slide stop")]
        SlideStop,

        /// <summary>Substrate voltage in volts.</summary>
        [EnumMember]
        [Property(DisplayString = @"Substrate voltage", Units = @"Volts", FormatString = @"f3", ValueType = typeof(float))]
        SubstrateVoltage,

        /// <summary>Read/Write flag indicating whether system configuration is verified.</summary>
        [EnumMember]
        [Property(DisplayString = @"System configuration verified", ValueType = typeof(bool))]
        SystemConfigurationVerified,

        /// <summary>Read/Write temperature profile configuration structure.</summary>
        [EnumMember]
        [Property(DisplayString = @"Temperature profile configuration", ValueType = typeof(TemperatureProfileConfiguration))]
        TemperatureProfileConfiguration,

        /// <summary>Read/Write temperature profile mode.</summary>
        [EnumMember]
        [Property(DisplayString = @"Temperature profile mode", ValueType = typeof(TemperatureProfileMode))]
        TemperatureProfileMode,

        /// <summary>Action to clear verified state of system configuration.</summary>
        [EnumMember]
        [Property(DisplayString = @"Unverify system configuration")]
        UnverifySystemConfiguration,

        /// <summary>Action to verify current system configuration.</summary>
        [EnumMember]
        [Property(DisplayString = @"Verify system configuration")]
        VerifySystemConfiguration,

        /// <summary>Max current used for a slide movement in amps.</summary>
        [EnumMember]
        [Property(DisplayString = @"Max current used for a slide movement", Units = @"Amps", FormatString = @"f3", ValueType = typeof(float))]
        MaxSlideSense,

        /// <summary>Encoder error register value.</summary>
        [EnumMember]
        [Property(DisplayString = @"Encoder error register", ValueType = typeof(byte))]
        LinEncError,

        /// <summary>Encoder Gain register value.</summary>
        [EnumMember]
        [Property(DisplayString = @"Encoder Gain register", ValueType = typeof(byte))]
        LinEncGain,

        /// <summary>Pressure Sensor Model.</summary>
        [EnumMember]
        [Property(DisplayString = @"Pressure Sensor Model", ValueType = typeof(string))]
        PressureSensorModel,

        /// <summary>Hyperion last slide warning reason.</summary>
        [EnumMember]
        [Property(DisplayString = @"Last Slide Warning", ValueType = typeof(SlideWarningEvent))]
        LastSlideWarning,

        /// <summary>Hyperion STM Micro temperature.</summary>
        [EnumMember]
        [Property(DisplayString = @"STM Micro temperature", ValueType = typeof(float))]
        StmMicroTemperature,

    }
}
