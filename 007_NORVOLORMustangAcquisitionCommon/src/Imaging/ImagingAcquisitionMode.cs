/*
 * Imaging acquisition mode, written to JSON by name and numbered implicitly as Unknown 0,
 * AdcCapture 1, Normal 2 and SingleSample 3.
 */
using System.Runtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Imaging
{
	[DataContract(Name = "ImagingAcquisitionMode", Namespace = "http://acquisition.example/saturn/common/imaging")]
	[JsonConverter(typeof(StringEnumConverter))]
	public enum ImagingAcquisitionMode
	{
		[EnumMember]
		Unknown = 0,

		[EnumMember]
		AdcCapture,

		[EnumMember]
		Normal,

		[EnumMember]
		SingleSample,
	}
}
