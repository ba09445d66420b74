namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl
{
    using System.Runtime.Serialization;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    /// <summary>
    /// Options for Scan Lag.
    /// </summary>
    [DataContract(Name = "ScanLagMode", Namespace = Names.Namespace)]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ScanLagMode
    {
        /// <summary>
        /// Unknown
        /// </summary>
        [EnumMember]
        Unknown = 0,

        /// <summary>
        /// Disable scan lag.
        /// </summary>
        [EnumMember]
        Disabled,
        
        /// <summary>
        /// Configure for slow scan acquisition mode, delay the second of the two scan amplifiers for one Dac step.
        /// </summary>
        [EnumMember]
        SlowScan,
        
        /// <summary>
        /// Configure for fast scan acquisition mode, delay the second of the two scan amplifiers for two Dac steps.
        /// </summary>
        [EnumMember]
        FastScan
    }
}
