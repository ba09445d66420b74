/*
 * Sets which relay condition blocks detector movement, and whether the detector is also retracted,
 * either always or only while moving.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl.Interlock
{
    using System.Runtime.Serialization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    [DataContract(Name = "InterlockSenseConfiguration", Namespace = "http://schemas.vendor.example/saturn/common/detectorcontrol/interlock")]
    [JsonConverter(typeof (StringEnumConverter))]
    public enum InterlockSenseConfiguration
	{
        /// <summary>
        /// Values follow the byte layout of InterlockDriveConfiguration: stop in the lowest byte,
        /// retract in the next and retract-when-moving in the third. Inactive sets the low bit of
        /// its byte and Active adds 0x10, so RetractIfActive is 0x100 | 0x1000 = 0x1100.
        /// </summary>
        [EnumMember]
        [JsonProperty(PropertyName = "None")]
        None = 0x00,

        /// <summary>
        /// Each member has the same number as an InterlockDriveConfiguration member, for example
        /// 0x01 here and IfDetectorOutDriveInactive there.
        /// </summary>
        [EnumMember]
        [JsonProperty(PropertyName = "Configured to inhibit movement if relay open")]
        StopIfInactive = 0x01,

        [EnumMember]
        [JsonProperty(PropertyName = "Configured to inhibit movement if relay closed")]
        StopIfActive = 0x11,

        [EnumMember]
        [JsonProperty(PropertyName = "Configured to inhibit movement if relay open. Also, always retract the detector")]
        RetractIfInactive = 0x100,

        [EnumMember]
        [JsonProperty(PropertyName = "Configured to inhibit movement if relay closed. Also, always retract the detector")]
        RetractIfActive = 0x1100,

        [EnumMember]
        [JsonProperty(PropertyName = "Configured to inhibit movement if relay open. Also, retract if moving")]
        RetractIfMovingAndInactive = 0x10000,

        [EnumMember]
        [JsonProperty(PropertyName = "Configured to inhibit movement if relay closed. Also, retract if moving")]
        RetractIfMovingAndActive = 0x110000
	}
}
