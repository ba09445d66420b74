namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemDiagnostics.Monitoring
{
    using PropertyBag;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    /// <summary>
    /// Property ids for the Falcon4 system components.
    /// </summary>
    [DataContract(Name = "MonitoringPropertyId", Namespace = "http://vendor.example/saturn/common/monitoring")]
	[JsonConverter(typeof(StringEnumConverter))]
	public enum MonitoringPropertyId
    {
        /// <summary>
        /// Unknown
        /// </summary>
        [EnumMember]
        Unknown,

        /// <summary>
        /// Acceleration: x axis
        /// </summary>
        [Property(DisplayString = "Acceleration: x axis", Units = "m/s²", FormatString = "f1")]
        [EnumMember]
        Acceleration_X,

        /// <summary>
        /// Acceleration: y axis
        /// </summary>
        [Property(DisplayString = "Acceleration: y axis", Units = "m/s²", FormatString = "f1")]
        [EnumMember]
        Acceleration_Y,

        /// <summary>
        /// Acceleration: z axis
        /// </summary>
        [Property(DisplayString = "Acceleration: z axis", Units = "m/s²", FormatString = "f1")]
        [EnumMember]
        Acceleration_Z,

        /// <summary>
        /// Detector.EBSD current
        /// </summary>
        [Property(DisplayString = "Ebsd detector current", Units = "A", FormatString = "f3")]
        [EnumMember]
        Ebsd_DetectorCurrent,

        /// <summary>
        /// Detector 1 and 2: fine gain diagnostics
        /// </summary>
        [Property(DisplayString = "Ed 1 & 2: fine gain diagnostic", Units = "V", FormatString = "f3")]
        [EnumMember]
        Ed_1_2_FineGainDiagnostic,

        /// <summary>
        /// Detector 1: detector current
        /// </summary>
        [Property(DisplayString = "Ed 1: detector current", Units = "A", FormatString = "f3")]
        [EnumMember]
        Ed_1_DetectorCurrent,

        /// <summary>
        /// Detector 1: +24V detector voltage
        /// </summary>
        [Property(DisplayString = "Ed 1: detector +24V", Units = "V", FormatString = "f3")]
        [EnumMember]
        Ed_1_DetectorP24V,

        /// <summary>
        /// Detector 1: ramp diagnostic
        /// </summary>
        [Property(DisplayString = "Ed 1: ramp diagnostic", Units = "V", FormatString = "f3")]
        [EnumMember]
        Ed_1_RampDiagnostic,

        /// <summary>
        /// Detector 2: detector current
        /// </summary>
        [Property(DisplayString = "Ed 2: detector current", Units = "A", FormatString = "f3")]
        [EnumMember]
        Ed_2_DetectorCurrent,

        /// <summary>
        /// Detector 2: ramp diagnostic
        /// </summary>
        [Property(DisplayString = "Ed 2: ramp diagnostic", Units = "V", FormatString = "f3")]
        [EnumMember]
        Ed_2_RampDiagnostic,

        /// <summary>
        /// Detector 3 and 4: fine gain diagnostics
        /// </summary>
        [Property(DisplayString = "Ed 3 & 4: fine gain diagnostic", Units = "V", FormatString = "f3")]
        [EnumMember]
        Ed_3_4_FineGainDiagnostic,

        /// <summary>
        /// Detector 3: detector current
        /// </summary>
        [Property(DisplayString = "Ed 3: detector current", Units = "A", FormatString = "f3")]
        [EnumMember]
        Ed_3_DetectorCurrent,

        /// <summary>
        /// Detector 3: ramp diagnostic
        /// </summary>
        [Property(DisplayString = "Ed 3: ramp diagnostic", Units = "V", FormatString = "f3")]
        [EnumMember]
        Ed_3_RampDiagnostic,

        /// <summary>
        /// Detector 4: detector current
        /// </summary>
        [Property(DisplayString = "Ed 4: detector current", Units = "A", FormatString = "f3")]
        [EnumMember]
        Ed_4_DetectorCurrent,

        /// <summary>
        /// Detector 4: ramp diagnostic
        /// </summary>
        [Property(DisplayString = "Ed 4: ramp diagnostic", Units = "V", FormatString = "f3")]
        [EnumMember]
        Ed_4_RampDiagnostic,

        /// <summary>
        /// Environment: ambient temperature
        /// </summary>
        [Property(DisplayString = "Environment: ambient temperature", Units = "°C", FormatString = "f1")]
        [EnumMember]
        Environment_AmbientTemperature,

        /// <summary>
        /// Environment: relative humidity
        /// </summary>
        [Property(DisplayString = "Environment: relative humidity", Units = "%", FormatString = "f1")]
        [EnumMember]
        Environment_RelativeHumidity,

        /// <summary>
        /// Orientation: pitch
        /// </summary>
        [Property(DisplayString = "Orientation: pitch", Units = "°", FormatString = "f1")]
        [EnumMember]
        Orientation_Pitch,

        /// <summary>
        /// Orientation: roll
        /// </summary>
        [Property(DisplayString = "Orientation: roll", Units = "°", FormatString = "f1")]
        [EnumMember]
        Orientation_Roll,

        /// <summary>
        /// Power: -3V (A)
        /// </summary>
        [Property(DisplayString = "Power: -3VA", Units = "V", FormatString = "f3")]
        [EnumMember]
        Power_N3VA,

        /// <summary>
        /// Power: -5V (A)
        /// </summary>
        [Property(DisplayString = "Power: -5VA", Units = "V", FormatString = "f3")]
        [EnumMember]
        Power_N5VA,

        /// <summary>
        /// Power: +24V delayed supply current
        /// </summary>
        [Property(DisplayString = "Power: +24V delayed supply current", Units = "A", FormatString = "f3")]
        [EnumMember]
        Power_P24VDelayedSupplyCurrent,

        /// <summary>
        /// Power: +24V ebsd detector
        /// </summary>
        [Property(DisplayString = "Power: +24V ebsd detector", Units = "V", FormatString = "f3")]
        [EnumMember]
        Power_P24VEbsdDetector,

        /// <summary>
        /// Power: +24V handset
        /// </summary>
        [Property(DisplayString = "Power: +24V handset", Units = "V", FormatString = "f3")]
        [EnumMember]
        Power_P24VHandset,

        /// <summary>
        /// Power: +24V supply
        /// </summary>
        [Property(DisplayString = "Power: +24V supply", Units = "V", FormatString = "f3")]
        [EnumMember]
        Power_P24VSupply,

        /// <summary>
        /// Power: +24V supply current
        /// </summary>
        [Property(DisplayString = "Power: +24V supply current", Units = "A", FormatString = "f3")]
        [EnumMember]
        Power_P24VSupplyCurrent,

        /// <summary>
        /// Power: +3V (A)
        /// </summary>
        [Property(DisplayString = "Power: +3VA", Units = "V", FormatString = "f3")]
        [EnumMember]
        Power_P3VA,

        /// <summary>
        /// Power: +5V (A)
        /// </summary>
        [Property(DisplayString = "Power: +5VA", Units = "V", FormatString = "f3")]
        [EnumMember]
        Power_P5VA,

        /// <summary>
        /// Temperature: ambient
        /// </summary>
        [Property(DisplayString = "Temperature: ambient", Units = "°C", FormatString = "f1")]
        [EnumMember]
        Temperature_Ambient,

        /// <summary>
        /// Zynq: core temperature
        /// </summary>
        [Property(DisplayString = "Zynq core: temperature", Units = "°C", FormatString = "f1")]
        [EnumMember]
        Zynq_CoreTemperature,

        /// <summary>
        /// Zynq core: Vcc auxiliary
        /// </summary>
        [Property(DisplayString = "Zynq core: Vcc auxiliary", Units = "V", FormatString = "f3")]
        [EnumMember]
        Zynq_CoreVccAux,

        /// <summary>
        /// Zynq core: Vcc Bram
        /// </summary>
        [Property(DisplayString = "Zynq core: Vcc BRAM", Units = "V", FormatString = "f3")]
        [EnumMember]
        Zynq_CoreVccBram,

        /// <summary>
        /// Zynq core: Vcc internal
        /// </summary>
        [Property(DisplayString = "Zynq core: Vcc internal", Units = "V", FormatString = "f3")]
        [EnumMember]
        Zynq_CoreVccInternal,

        /// <summary>
        /// Zynq core: Vcco DDR
        /// </summary>
        [Property(DisplayString = "Zynq core: Vcco DDR", Units = "V", FormatString = "f3")]
        [EnumMember]
        Zynq_CoreVccoDdr,

        /// <summary>
        /// Zynq core: Vccp auxiliary
        /// </summary>
        [Property(DisplayString = "Zynq core: Vccp auxiliary", Units = "V", FormatString = "f3")]
        [EnumMember]
        Zynq_CoreVccpAux,

        /// <summary>
        /// Zynq core: Vccp internal
        /// </summary>
        [Property(DisplayString = "Zynq core: Vccp internal", Units = "V", FormatString = "f3")]
        [EnumMember]
        Zynq_CoreVccpInternal,

        /// <summary>
        /// Zynq core: Vrefn
        /// </summary>
        [Property(DisplayString = "Zynq core: Vrefn", Units = "V", FormatString = "f3")]
        [EnumMember]
        Zynq_CoreVrefn,

        /// <summary>
        /// Zynq core: Vrefp
        /// </summary>
        [Property(DisplayString = "Zynq core: Vrefp", Units = "V", FormatString = "f3")]
        [EnumMember]
        Zynq_CoreVrefp,

        /// <summary>
        /// Force update on read
        /// </summary>
        [Property(DisplayString = "Force update on read", ValueType = typeof(bool))]
        [EnumMember]
        ForceUpdateOnRead,
    }

    /// <summary>
    /// Defines possible actions that can be executed when a parameter 
    /// being monitored is out of the defined limits.
    /// </summary>
    [DataContract(Name = "OutOfLimitsAction", Namespace = "http://vendor.example/saturn/common/monitoring")]
	[JsonConverter(typeof(StringEnumConverter))]
	public enum OutOfLimitsAction
    {
        /// <summary>
        /// Unknown
        /// </summary>
        [EnumMember]
        Unknown,

        /// <summary>
        /// No action to be performed.
        /// </summary>
        [EnumMember]
        NoAction,

        /// <summary>
        /// Shuts down the entire Falcon board
        /// </summary>
        [EnumMember]
        ShutdownBoard,

        /// <summary>
        /// Shuts down the ED channel being monitored.
        /// </summary>
        [EnumMember]
        ShutdownEdChannel,

        /// <summary>
        /// Shuts down the isolated PSU being monitored.
        /// </summary>
        [EnumMember]
        ShutdownIsoPsu
    }
}
