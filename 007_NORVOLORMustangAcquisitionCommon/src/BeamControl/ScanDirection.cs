namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl
{
    using System.Runtime.Serialization;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;

    /// <summary>
    /// Describes the direction of a line or other shape.
    /// </summary>
    [DataContract(Name = "ScanDirection", Namespace = Names.Namespace)]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ScanDirection
    {
        /// <summary>
        /// Unknown
        /// </summary>
        [EnumMember]
        [CapabilityIgnoreEnum]
        Unknown = 0,
        
        /// <summary>
        /// Decreasing
        /// </summary>
        [EnumMember]
        Decreasing,

        /// <summary>
        /// Increasing
        /// </summary>
        [EnumMember]
        Increasing
    }
}
