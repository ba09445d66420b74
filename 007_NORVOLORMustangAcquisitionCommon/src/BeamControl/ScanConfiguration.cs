namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl
{
    using System.Runtime.Serialization;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    /// <summary>
    /// Defines instructions for passing scan control information to the CrtController.
    /// </summary>
    [DataContract(Name = "ScanConfiguration", Namespace = Names.Namespace)]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ScanConfiguration
    {
        /// <summary>
        /// Unknown
        /// </summary>
        [EnumMember]
        Unknown = 0,

        /// <summary>
        /// Configure the Primary Beam.
        /// </summary>
        [EnumMember]
        Primary,

        /// <summary>
        /// Configure the Secondary Beam.
        /// </summary>
        [EnumMember]
        Secondary
    }
}
