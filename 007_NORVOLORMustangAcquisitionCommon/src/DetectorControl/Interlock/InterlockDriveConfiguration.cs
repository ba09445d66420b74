/*
 * Sets how an interlock output is driven for each detector condition: out, in or moving.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl.Interlock
{
    using System.Runtime.Serialization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    [DataContract(Name = "InterlockDriveConfiguration", Namespace = "http://schemas.vendor.example/saturn/common/detectorcontrol/interlock")]
    [JsonConverter(typeof (StringEnumConverter))]
    public enum InterlockDriveConfiguration
	{
        /// <summary>
        /// Each condition has its own byte: 0x01 for out, 0x100 for in and 0x10000 for moving.
        /// Inactive sets only the low bit of that byte, and Active adds 0x10 of the same byte, so
        /// 0x11 = 0x01 | 0x10.
        /// </summary>
        [EnumMember]
        None = 0x00,
        [EnumMember]
        IfDetectorOutDriveActive = 0x11,
        [EnumMember]        
        IfDetectorOutDriveInactive = 0x01,
        [EnumMember]
        IfDetectorInDriveActive = 0x1100,
        [EnumMember]        
        IfDetectorInDriveInactive = 0x100,
        [EnumMember]
        IfDetectorMovingDriveActive = 0x110000,
        [EnumMember]        
        IfDetectorMovingDriveInactive = 0x10000
	}
}
