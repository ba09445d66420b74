using System.Runtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl.Thermal
{
	[DataContract(Name = "PeltierMode", Namespace = "http://datacontracts.example/saturn/common/detectorcontrol/thermal")]
	[JsonConverter(typeof(StringEnumConverter))]
	public enum PeltierMode
	{
		[EnumMember]
		Unknown,
		[EnumMember]
		Cooling,
		[EnumMember]
		Warming,
	}
}
