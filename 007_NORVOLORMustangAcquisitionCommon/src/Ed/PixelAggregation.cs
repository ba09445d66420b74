using System.Runtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed
{
	[DataContract(Name = "PixelAggregation", Namespace = "http://datacontracts.example/saturn/common/ed")]
	[JsonConverter(typeof(StringEnumConverter))]
	public enum PixelAggregation
	{
		[EnumMember, CapabilityIgnoreEnum]
		Unknown,
		[EnumMember]
		None,
		[EnumMember]
		Alternate,
		[EnumMember]
		Four,
		[EnumMember]
		Eight,
	}
}
