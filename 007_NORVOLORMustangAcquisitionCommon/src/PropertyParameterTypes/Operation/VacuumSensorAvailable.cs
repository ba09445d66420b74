/*
 * Three-valued availability: Unknown is zero, so an unset value reads as Unknown rather than
 * False, which is 2. JSON carries True and False as name strings, not booleans.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Operation
{
    using System.Runtime.Serialization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    [DataContract(Namespace = "http://vendor.example/saturn/common/operation", Name = "VacuumSensorAvailable")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum VacuumSensorAvailable
    {
        [EnumMember]
        Unknown = 0,

        [EnumMember]
        True = 1,

        [EnumMember]
        False = 2
    }
}
