/*
 * Lists the OEM synchronization modes with fixed numeric values, which StringEnumConverter
 * serializes to JSON by member name.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.OemSynchronization
{
    using System.Runtime.Serialization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    [DataContract(Namespace = "http://vendor.example/saturn/common/oemsynchronization", Name = "OemSynchronizationMode")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum OemSynchronizationMode
    {
        /// <summary>
        /// Zero is the default for an unset field, so it maps to Unknown rather than to a real
        /// mode.
        /// </summary>
        [EnumMember]
        Unknown = 0,

        [EnumMember]
        Disabled = 1,

        [EnumMember]
        Hardware_Unidirectional = 2,

        [EnumMember]
        Hardware_Bidirectional = 3,

        [EnumMember]
        Software = 4,
    };
}
