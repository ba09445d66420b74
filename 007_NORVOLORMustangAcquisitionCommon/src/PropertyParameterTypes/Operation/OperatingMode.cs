/*
 * Operating modes with explicit numbers, so their integer values stay fixed, serialized to JSON by
 * name through StringEnumConverter; Unknown is zero, the default.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Operation
{
    using System.Runtime.Serialization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    [DataContract(Namespace = "http://vendor.example/saturn/common/operation", Name = "OperatingMode")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum OperatingMode
    {
        [EnumMember]
        Unknown = 0,

        [EnumMember]
        Manual = 1,

        [EnumMember]
        Automatic = 2,

        [EnumMember]
        Standby = 3
    }
}
