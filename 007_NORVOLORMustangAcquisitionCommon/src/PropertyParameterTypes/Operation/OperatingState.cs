/*
 * Public operating states numbered 0 to 8, with Unknown at zero, and written to JSON by name.
 * OperatingState_Internal reuses several of these names with different numbers, e.g. Cold is 7
 * here and 1 there, so converting between the two by integer cast gives the wrong state.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Operation
{
    using System.Runtime.Serialization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    [DataContract(Namespace = "http://vendor.example/saturn/common/operation", Name = "OperatingState")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum OperatingState
    {
        [EnumMember]
        Unknown = 0,

        [EnumMember]
        Initialising = 1,

        [EnumMember]
        ManualControl = 2,

        [EnumMember]
        Standby = 3,

        [EnumMember]
        Warming = 4,

        [EnumMember]
        Warm = 5,

        [EnumMember]
        Cooling = 6,

        [EnumMember]
        Cold = 7,

        [EnumMember]
        Fault = 8
    }
}
