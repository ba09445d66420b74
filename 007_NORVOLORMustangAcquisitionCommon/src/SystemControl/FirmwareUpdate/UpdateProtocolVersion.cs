/*
 * Selects the firmware update protocol release by explicit number, with zero meaning Unknown;
 * Json.NET writes the member name.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.FirmwareUpdate
{
	[DataContract(Namespace = "http://schemas.vendor.example/saturn/common/systemcontrol/firmwareupdate", Name = "UpdateProtocolVersion")]
    [JsonConverter(typeof(StringEnumConverter))]
	public enum UpdateProtocolVersion
	{	
		Unknown = 0,
		Release34 = 1,
		Release40 = 2
	};
}
