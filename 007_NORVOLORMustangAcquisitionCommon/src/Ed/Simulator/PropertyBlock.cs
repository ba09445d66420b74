/*
 * Declares the property identifiers of an ED simulator together with the enums used as their
 * values. EdSimulatorPropertyId links each identifier through its Property attribute to a value
 * type, and six of those types are declared after it in this file. Every enum here shares one
 * DataContract namespace and uses StringEnumConverter, so each value travels as its member name
 * both in data contracts and in JSON.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Simulator
{
    #region Using Directives

    using System.Runtime.Serialization;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DeviceIdentity;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;

    #endregion

    /// <summary>
    /// Apart from Unknown and DumpAllRegisters, each member names a ValueType. Eight are uint, six
    /// use the enums declared below, EventPeriod_s is a double and MultiplexSelect is a bool.
    /// </summary>
    [DataContract(Namespace = "http://devices.example/acquisition/saturn/ed/simulator", Name = "EdSimulatorPropertyId")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum EdSimulatorPropertyId
    {
        [EnumMember]
        Unknown = 0,

        [EnumMember]
        [Property(DisplayString = "Current Noise", ValueType = typeof(uint), FormatString = "", Units = "")]
        CurrentNoise = 1,

        [EnumMember]
        [Property(DisplayString = "Dump all registers")]
        DumpAllRegisters = 2, // NOTE: type of data not specified

        [EnumMember]
        [Property(DisplayString = "Event Magnitude", ValueType = typeof(uint), FormatString = "", Units = "")]
        EventMagnitude = 3,

        [EnumMember]
        [Property(DisplayString = "Event Mode", ValueType = typeof(EventMode), FormatString = "", Units = "")]
        EventMode = 4,

        [EnumMember]
        [Property(DisplayString = "Event Pattern", ValueType = typeof(EventPattern), FormatString = "", Units = "")]
        EventPattern = 5,

        /// <summary>
        /// Both the _s suffix and the Units "s" give seconds, and the double type allows fractions,
        /// for example 0.001 for one millisecond.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Event Period", ValueType = typeof(double), FormatString = "", Units = "s")]
        EventPeriod_s = 6,

        [EnumMember]
        [Property(DisplayString = "Event Rise time", ValueType = typeof(EventRisetime), FormatString = "", Units = "")]
        EventRisetime = 7,

        [EnumMember]
        [Property(DisplayString = "Event Shape", ValueType = typeof(EventShape), FormatString = "", Units = "")]
        EventShape = 8,

        /// <summary>
        /// Following the display string, value = 0.5e6 / f, so a 50 Hz interference gives 500000 /
        /// 50 = 10000 µs, which is half of the 20 ms period. Because the value is a uint, only
        /// whole microseconds fit.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Intereference half Period, value = 0.5e6 / f", ValueType = typeof(uint), FormatString = "", Units = "")]
        InterferenceHalfPeriod_uSec = 9,

        [EnumMember]
        [Property(DisplayString = "intereference Magnitude", ValueType = typeof(uint), FormatString = "", Units = "")]
        InterferenceMagnitude = 10,

        [EnumMember]
        [Property(DisplayString = "Interference Type", ValueType = typeof(InterferenceType), FormatString = "", Units = "")]
        InterferenceType = 11,

        [EnumMember]
        [Property(DisplayString = "Leakage", ValueType = typeof(uint), FormatString = "", Units = "")]
        Leakage = 12,

        [EnumMember]
        [Property(DisplayString = "Multiplex Select", ValueType = typeof(bool), FormatString = "", Units = "")]
        MultiplexSelect = 13,

        [EnumMember]
        [Property(DisplayString = "Ramp Low", ValueType = typeof(uint), FormatString = "", Units = "")]
        RampLow = 14,

        [EnumMember]
        [Property(DisplayString = "Restore Injection", ValueType = typeof(uint), FormatString = "", Units = "")]
        RestoreInjection = 15,

        [EnumMember]
        [Property(DisplayString = "Restore Select Mode", ValueType = typeof(RestoreSelectMode), FormatString = "", Units = "")]
        RestoreSelectMode = 16,

        [EnumMember]
        [Property(DisplayString = "Voltage Noise", ValueType = typeof(uint), FormatString = "", Units = "")]
        VoltageNoise = 17,
    }

    /// <summary>
    /// After Unknown = 0, the members take the implicit values 1, 2 and 3 (NoEvents,
    /// MappingPattern, RegularEvents). Inserting a member in the middle would shift these numbers
    /// but not the serialized names.
    /// </summary>
    [DataContract(Namespace = "http://devices.example/acquisition/saturn/ed/simulator", Name = "EventMode")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum EventMode
    {
        [EnumMember]
        Unknown = 0,

        [EnumMember]
        NoEvents,

        [EnumMember]
        MappingPattern,

        [EnumMember]
        RegularEvents
    }

    /// <summary>
    /// EventPattern holds only Unknown and None, so None, with value 1, is its only known setting.
    /// EventRisetime below has the same shape.
    /// </summary>
    [DataContract(Namespace = "http://devices.example/acquisition/saturn/ed/simulator", Name = "EventPattern")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum EventPattern
    {
        [EnumMember]
        Unknown = 0,

        [EnumMember]
        None,
    }

    [DataContract(Namespace = "http://devices.example/acquisition/saturn/ed/simulator", Name = "EventRisetime")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum EventRisetime
    {
        [EnumMember]
        Unknown = 0,

        [EnumMember]
        None,
    }

    /// <summary>
    /// The implicit numbering gives Step = 1, Linear = 2 and Exponential = 3.
    /// </summary>
    [DataContract(Namespace = "http://devices.example/acquisition/saturn/ed/simulator", Name = "EventShape")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum EventShape
    {
        [EnumMember]
        Unknown = 0,

        [EnumMember]
        Step,

        [EnumMember]
        Linear,

        [EnumMember]
        Exponential
    }

    /// <summary>
    /// Unlike the other enums here, the zero value is None rather than Unknown, so an unset
    /// InterferenceType reads as None. Square takes the value 1.
    /// </summary>
    [DataContract(Namespace = "http://devices.example/acquisition/saturn/ed/simulator", Name = "InterferenceType")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum InterferenceType
    {
        [EnumMember]
        None = 0,

        [EnumMember]
        Square,
    }

    /// <summary>
    /// The implicit numbering gives Preset = 1 and WidthDependent = 2, with Unknown as the zero
    /// default.
    /// </summary>
    [DataContract(Namespace = "http://devices.example/acquisition/saturn/ed/simulator", Name = "RestoreSelectMode")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum RestoreSelectMode
    {
        [EnumMember]
        Unknown = 0,

        [EnumMember]
        Preset,

        [EnumMember]
        WidthDependent
    }
}
