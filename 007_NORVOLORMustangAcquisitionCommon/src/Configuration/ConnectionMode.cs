using System.Runtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Configuration
{
	[DataContract(Name = "ConnectionMode", Namespace = "http://datacontracts.example/saturn/common/configuration")]
	[JsonConverter(typeof(StringEnumConverter))]
	public enum ConnectionMode
	{
		[EnumMember, CapabilityIgnoreEnum]
		Unknown,
		[EnumMember]
		Auto,
		[EnumMember]
		None,
		[EnumMember]
		Simulate,
	}
}
