/*
 * Slide motion activities. Only Unknown has an explicit value (0), so the rest number on from it,
 * NotMoving 1 through Moving 6, and inserting a member shifts the numbers of every member after
 * it.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Slide
{
    using System.Runtime.Serialization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    [DataContract(Namespace = "http://vendor.example/saturn/common/slide", Name = "SlideActivity")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum SlideActivity
    {
        [EnumMember]
        Unknown = 0,

        [EnumMember]
        NotMoving,

        [EnumMember]
        MovingIn,

        [EnumMember]
        MovingOut,

        [EnumMember]
        AutoRetracting,

        [EnumMember]
        Homing,

        [EnumMember]
        Moving,
    }
}
