/*
 * Imaging synchronization role, serialized by name, with explicit values Unknown 0, Master 1 and
 * Slave 2, the same numbers FsdSynchronizationMode uses.
 */
using System.Runtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Imaging
{
	[DataContract(Name = "ImagingSynchronizationMode", Namespace = "http://acquisition.example/saturn/common/imaging")]
	[JsonConverter(typeof(StringEnumConverter))]
	public enum ImagingSynchronizationMode
	{
		[EnumMember]
		Unknown = 0,

		[EnumMember]
		Master = 1,

		[EnumMember]
		Slave = 2,
	}
}
