/*
 * Gives the FSD synchronization role, serialized by name in both DataContract and JSON, with
 * Unknown = 0 as the default.
 */
using System.Runtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Fsd
{
	[DataContract(Name = "FsdSynchronizationMode", Namespace = "http://acquisition.example/saturn/common/fsd")]
	[JsonConverter(typeof(StringEnumConverter))]
	public enum FsdSynchronizationMode
	{
		[EnumMember]
		Unknown = 0,

		[EnumMember]
		Master = 1,

		[EnumMember]
		Slave = 2,
	}
}
