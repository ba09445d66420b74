/*
 * Lists the states an indicator LED can show, from startup through errors, network status,
 * reprogramming and shutdown; SystemInformationPropertyId.LedState reports one of them. Values are
 * implicit, zero to ten in declaration order.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.Led
{
	[DataContract(Namespace = "http://schemas.vendor.example/saturn/common/systemcontrol/led", Name = "LedStateIndication")]
    [JsonConverter(typeof(StringEnumConverter))]
	public enum LedStateIndication
	{	
        [EnumMember]
		Unknown,
		[EnumMember]
		Error_Flashing,
		[EnumMember]
		Error_Static,
		[EnumMember]
		NetworkConnectionAvailable,
		[EnumMember]
		NetworkConnectionUnavailable,
		[EnumMember]
		ReprogrammingDownstreamDevice,
		[EnumMember]
		ReprogrammingSaturnFirmware,
		[EnumMember]
		RestorePreviousState,
		[EnumMember]
		ShuttingDown,
		[EnumMember]
		StartedOk,
        [EnumMember]
		Starting
	};
}
