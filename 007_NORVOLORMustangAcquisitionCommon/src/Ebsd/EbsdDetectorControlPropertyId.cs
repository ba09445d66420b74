/*
 * Lists the properties of an EBSD detector control unit and tags each one with the Property
 * attribute from the PropertyBag namespace. That attribute gives the value's CLR type, a display
 * string and, for most measured readings, a unit string. Every member carries [EnumMember], and
 * the enum carries [DataContract] and a StringEnumConverter, so data-contract serialization and
 * Json.NET both write a member by its name, not its number. Renaming a member therefore changes
 * the serialized form, while the explicit numbers only matter to code that casts to or from
 * integers. Unknown (0) is the value an unassigned field of this type holds.
 */
using System;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DeviceIdentity;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ebsd
{
    /// <summary>
    /// The contract Name and Namespace identify this enum to data-contract serializers, and both
    /// ends of an exchange must use the same pair for payloads to deserialize.
    /// </summary>
    [DataContract(Namespace = "http://schemas.devices.example/saturn/common/ebsd", Name = "EbsdDetectorControlPropertyId")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum EbsdDetectorControlPropertyId
    {
        // Empty, e.g. not set
        [EnumMember]
        Unknown = 0,


        /// <summary>
        /// ValueType is the HardwareId type imported from the DeviceIdentity namespace, not this
        /// enum member, because typeof only looks up type names.
        /// </summary>
        [EnumMember]
        [Property(ValueType = typeof(HardwareId), DisplayString = "Hardware id")]
        HardwareId = 1,

        /// <summary>
        /// The nullable byte lets the value be null as well as 0 to 255, whereas the handset enum
        /// declares its hardware revision as a plain byte.
        /// </summary>
        [EnumMember]
        [Property(ValueType = typeof(byte?), DisplayString = "Hardware revision")]
        HardwareRevision = 2,

        [EnumMember]
        [Property(ValueType = typeof(bool), DisplayString = "Power (fsd)")]
        Power_Fsd = 3,

        /// <summary>
        /// No member has the value 4, so casting 4 to this enum gives an undefined value:
        /// Enum.IsDefined returns false and StringEnumConverter writes it as the number 4.
        /// </summary>
        [EnumMember]
        [Property(ValueType = typeof(bool), DisplayString = "Power (ring)")]
        Power_Ring = 5,

        [EnumMember]
        [Property(ValueType = typeof(ushort?), DisplayString = "Software version")]
        SoftwareVersion = 6,

        /// <summary>
        /// The ADC_ members hold float readings, with Units "V" for voltages, "A" for currents and
        /// "°C" for temperatures.
        /// </summary>
        [EnumMember]
        [Property(ValueType = typeof(float), DisplayString = "Diagnostics 24V", Units = "V")]
        ADC_24_DIG = 7,

        [EnumMember]
        [Property(ValueType = typeof(float), DisplayString = "Diagnostics 3.3V", Units = "V")]
        ADC_3_3_DIG = 8,

        [EnumMember]
        [Property(ValueType = typeof(float), DisplayString = "Diagnostics Ring 3.3V", Units = "V")]
        ADC_RING_P3V3 = 9,

        [EnumMember]
        [Property(ValueType = typeof(float), DisplayString = "Diagnostics Prox pwr", Units = "V")]
        ADC_PROX_PWR = 10,

        [EnumMember]
        [Property(ValueType = typeof(float), DisplayString = "Diagnostics Ring -2.5V", Units = "V")]
        ADC_RING_N2V5 = 11,

        [EnumMember]
        [Property(ValueType = typeof(float), DisplayString = "Diagnostics 5V", Units = "V")]
        ADC_5DIG = 12,

        [EnumMember]
        [Property(ValueType = typeof(float), DisplayString = "Diagnostics FSD 5V", Units = "V")]
        ADC_FSD_5VA = 13,

        /// <summary>
        /// This is the only ADC_ member with no Units, although it is still a float reading.
        /// </summary>
        [EnumMember]
        [Property(ValueType = typeof(float), DisplayString = "Diagnostics Board revision")]
        ADC_BOARD_REV = 14,

        [EnumMember]
        [Property(ValueType = typeof(float), DisplayString = "Diagnostics FSD PSU Temperature", Units = "°C")]
        ADC_TMPR_FSD_PSU = 15,

        [EnumMember]
        [Property(ValueType = typeof(float), DisplayString = "Diagnostics FSD PSU VCC 3.3V", Units = "V")]
        ADC_3_3V_VCC_FSD_PSU = 16,

        [EnumMember]
        [Property(ValueType = typeof(float), DisplayString = "Diagnostics Camera 24V", Units = "V")]
        ADC_CAM_24V = 17,

        [EnumMember]
        [Property(ValueType = typeof(float), DisplayString = "Diagnostics Motor Current", Units = "A")]
        ADC_MOTOR_CURRENT = 18,

        [EnumMember]
        [Property(ValueType = typeof(float), DisplayString = "Diagnostics Linear Drive 1", Units = "V")]
        ADC_LIN_DRV1 = 19,

        [EnumMember]
        [Property(ValueType = typeof(float), DisplayString = "Diagnostics Linear Drive 2", Units = "V")]
        ADC_LIN_DRV2 = 20,

        [EnumMember]
        [Property(ValueType = typeof(float), DisplayString = "Diagnostics Tilt Drive 1", Units = "V")]
        ADC_TILT_DRV1 = 21,

        [EnumMember]
        [Property(ValueType = typeof(float), DisplayString = "Diagnostics Tilt Drive 2", Units = "V")]
        ADC_TILT_DRV2 = 22,

        [EnumMember]
        [Property(ValueType = typeof(float), DisplayString = "Diagnostics Cooling Voltage", Units = "V")]
        ADC_COOLING_VOLTAGE = 23,

        [EnumMember]
        [Property(ValueType = typeof(float), DisplayString = "Diagnostics Cooling Current", Units = "A")]
        ADC_COOLING_CURRENT = 24,

        [EnumMember]
        [Property(ValueType = typeof(float), DisplayString = "Diagnostics PSU 5V Temperature", Units = "°C")]
        ADC_TMPR_5V_PSU = 25,

        [EnumMember]
        [Property(ValueType = typeof(float), DisplayString = "Diagnostics PSU 3.3V 5V VCC", Units = "V")]
        ADC_3V3VCC5V = 26,

        [EnumMember]
        [Property(ValueType = typeof(float), DisplayString = "Diagnostics Board Temperature", Units = "°C")]
        ADC_BOARD_TMPR = 27,

        [EnumMember]
        [Property(ValueType = typeof(float), DisplayString = "Diagnostics Bottom Board Temperature", Units = "°C")]
        ADC_BOTTOM_BOARD = 28,

        /// <summary>
        /// This reading has Units "°C", while CameraTargetTemperature below is a float with no
        /// Units given.
        /// </summary>
        [EnumMember]
        [Property(ValueType = typeof(float), DisplayString = "Camera Control Temperature", Units = "°C")]
        CameraTemperature = 29,

        /// <summary>
        /// The buzzer and the two LED groups each have a repeat count plus on and off times
        /// declared as ushort, so each time can be at most 65535 ms, about 65.5 s.
        /// </summary>
        [EnumMember]
        [Property(ValueType = typeof(ushort), DisplayString = "Buzzer Repeat Count")]
        BuzzerRepeatCount = 30,

        [EnumMember]
        [Property(ValueType = typeof(ushort), DisplayString = "Buzzer Time On", Units = "ms")]
        BuzzerTimeOn = 31,

        [EnumMember]
        [Property(ValueType = typeof(ushort), DisplayString = "Buzzer Time Off", Units = "ms")]
        BuzzerTimeOff = 32,

        [EnumMember]
        [Property(ValueType = typeof(ushort), DisplayString = "Led Status Repeat Count")]
        LedStatusRepeatCount = 33,

        [EnumMember]
        [Property(ValueType = typeof(ushort), DisplayString = "Led Status Time On", Units = "ms")]
        LedStatusOnTime = 34,

        [EnumMember]
        [Property(ValueType = typeof(ushort), DisplayString = "Led Status Time Off", Units = "ms")]
        LedStatusOffTime = 35,

        [EnumMember]
        [Property(ValueType = typeof(ushort), DisplayString = "Led CAN Bus Activity Repeat Count")]
        LedCANBusActivityRepeatCount = 36,

        [EnumMember]
        [Property(ValueType = typeof(ushort), DisplayString = "Led CAN Bus Activity Time On", Units = "ms")]
        LedCANBusActivityOnTime = 37,

        [EnumMember]
        [Property(ValueType = typeof(ushort), DisplayString = "Led CAN Bus Activity Time Off", Units = "ms")]
        LedCANBusActivityOffTime = 38,

        [EnumMember]
        [Property(ValueType = typeof(float), DisplayString = "Set Camera Target Temperature")]
        CameraTargetTemperature = 39,

        /// <summary>
        /// Nullable byte with no Units: it can be null or 0 to 255, and nothing here sets a scale
        /// for it.
        /// </summary>
        [EnumMember]
        [Property(ValueType = typeof(byte?), DisplayString = "Cooling duty cycle")]
        CoolingDutyCycle = 40,

        [EnumMember]
        [Property(ValueType = typeof(bool), DisplayString = "Diagnostics Advanced Debugging")]
        AdvancedDebugging = 41,

        /// <summary>
        /// UInt32 is in scope through the System using; both DAC members are unsigned 32-bit
        /// values.
        /// </summary>
        [EnumMember]
        [Property(ValueType = typeof(UInt32), DisplayString = "Advanced DAC Linear 1")]
        AdvancedDacLinear1 = 42,

        [EnumMember]
        [Property(ValueType = typeof(UInt32), DisplayString = "Advanced DAC Linear 2")]
        AdvancedDacLinear2 = 43,

        [EnumMember]
        [Property(ValueType = typeof(bool), DisplayString = "Advanced Enable Linear Motor drivers")]
        AdvancedEnable_LinearMotorDrivers = 44,

        [EnumMember]
        [Property(ValueType = typeof(bool), DisplayString = "Advanced Enable Linear Motor brakes")]
        AdvancedEnable_LinearMotorBrakes = 45,

        /// <summary>
        /// Six ushort limits follow, counted in encoder steps: drift, hit while stationary and hit
        /// while moving, first for the linear axis and then for tilt.
        /// </summary>
        [EnumMember]
        [Property(ValueType = typeof(ushort), DisplayString = "Linear Drif Limit (encoder steps)")]
        AdvancedEnable_WakoConfigDriftLinear = 46,

        [EnumMember]
        [Property(ValueType = typeof(ushort), DisplayString = "Linear Hit Limit while stationary (encoder steps)")]
        AdvancedEnable_WakoConfigHitLinearWhileStationary = 47,

        [EnumMember]
        [Property(ValueType = typeof(ushort), DisplayString = "Linear Hit Limit while moving (encoder steps)")]
        AdvancedEnable_WakoConfigHitLinearWhileMoving = 48,

        [EnumMember]
        [Property(ValueType = typeof(ushort), DisplayString = "Tilt Drif Limit (encoder steps)")]
        AdvancedEnable_WakoConfigDriftTilt = 49,

        [EnumMember]
        [Property(ValueType = typeof(ushort), DisplayString = "Tilt Hit Limit while stationary (encoder steps)")]
        AdvancedEnable_WakoConfigHitTiltWhileStationary = 50,

        [EnumMember]
        [Property(ValueType = typeof(ushort), DisplayString = "Tilt Hit Limit while moving (encoder steps)")]
        AdvancedEnable_WakoConfigHitTiltWhileMoving = 51,

        /// <summary>
        /// This member and the three after it set only DisplayString, with no ValueType, unlike the
        /// typed members above.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Write Wakometer limits")]
        AdvancedEnable_WriteWakoConfig = 52,

        [EnumMember]
        [Property(DisplayString = "Disable Wakometer")]
        AdvancedEnable_DisableWako = 53,

        [EnumMember]
        [Property(DisplayString = "Linear Jam Limit")]
        Advanced_LinearJamConfig = 54,

        /// <summary>
        /// This is the last member and has the highest value, 55, so a new member needs a comma
        /// added here and a number that is not already used.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Tilt Jam Limit")]
        Advanced_TiltJamConfig = 55
    }
}
