/*
 * Imaging attenuation, written to JSON by name. The numbers are positions, not factors: x1 is 1,
 * x2 is 2, x4 is 3 and x8 is 4.
 */
using System.Runtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Imaging
{
	[DataContract(Name = "ImagingAttenuation", Namespace = "http://acquisition.example/saturn/common/imaging")]
	[JsonConverter(typeof(StringEnumConverter))]
	public enum ImagingAttenuation
	{
		[EnumMember]
		Unknown = 0,
		[EnumMember]
		x1,
		[EnumMember]
		x2,
		[EnumMember]
		x4,
		[EnumMember]
		x8,
	}
}
