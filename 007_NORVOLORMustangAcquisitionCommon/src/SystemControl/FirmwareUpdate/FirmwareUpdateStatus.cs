/*
 * Reports the phase or outcome of a firmware update. Values are implicit, so inserting a member
 * renumbers the later ones, while JSON and data contract output use names.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.FirmwareUpdate
{
	[DataContract(Namespace = "http://schemas.vendor.example/saturn/common/systemcontrol/firmwareupdate", Name = "FirmwareUpdateStatus")]
    [JsonConverter(typeof(StringEnumConverter))]
	public enum FirmwareUpdateStatus
	{	
        [EnumMember]
		Unknown,
		[EnumMember]
		Cancelled,
        [EnumMember]
		Failed,
        [EnumMember]
		InProgress,
        [EnumMember]
		NotRequired,
        [EnumMember]
		Pending,
        [EnumMember]
		Succeeded
	};
}
