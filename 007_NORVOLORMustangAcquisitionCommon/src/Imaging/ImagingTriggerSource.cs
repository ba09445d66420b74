/*
 * Imaging trigger source, serialized by name in DataContract and JSON, with explicit values
 * Unknown 0, BeamControl 1, External 2 and Immediate 3.
 */
using System.Runtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Imaging
{
	[DataContract(Name = "ImagingTriggerSource", Namespace = "http://acquisition.example/saturn/common/imaging")]
	[JsonConverter(typeof(StringEnumConverter))]
	public enum ImagingTriggerSource
	{
		[EnumMember]
		Unknown = 0,

		[EnumMember]
		BeamControl = 1,

		[EnumMember]
		External = 2,

		[EnumMember]
		Immediate = 3,
	}
}
