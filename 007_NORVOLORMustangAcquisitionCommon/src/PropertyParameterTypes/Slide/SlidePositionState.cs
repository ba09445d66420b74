/*
 * Slide position states, serialized to JSON by name. Unknown is 0 and the rest follow implicitly,
 * In 1 through Intermediate 7, so a new member has to go at the end to keep the numbers of the
 * existing ones.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Slide
{
    using System.Runtime.Serialization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    [DataContract(Namespace = "http://vendor.example/saturn/common/slide", Name = "SlidePositionState")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum SlidePositionState
    {
        [EnumMember]
        Unknown = 0,

        [EnumMember]
        In,

        [EnumMember]
        Out,

        [EnumMember]
        Indeterminate,

        [EnumMember]
        Fault,

        [EnumMember]
        Autoretracted,

        [EnumMember]
        SoftStopPosition,

        [EnumMember]
        Intermediate,
    }
}
