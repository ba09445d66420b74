namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl
{
    using System.Runtime.Serialization;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;

    /// <summary>
    /// Different options for Mains Sync.
    /// </summary>
    [DataContract(Name = "MainsSyncMode", Namespace = Names.Namespace)]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum MainsSyncMode
    {
        /// <summary>
        /// Unknown
        /// </summary>
        [EnumMember]
        [CapabilityIgnoreEnum]
        Unknown,

        /// <summary>
        /// Mains sync - disabled.
        /// </summary>
        [EnumMember]
        Disabled,

        /// <summary>
        /// Mains sync - external sense.
        /// </summary>
        [EnumMember]
        ExternalSense,

        /// <summary>
        /// Mains sync - internal at 50 Hz.
        /// </summary>
        [EnumMember]
        Internal_50Hz,

        /// <summary>
        /// Mains sync - internal at 60 Hz.
        /// </summary>
        [EnumMember]
        Internal_60Hz,
    }
}
