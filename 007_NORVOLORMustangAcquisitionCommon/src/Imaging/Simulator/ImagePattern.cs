/*
 * Image patterns for the imaging simulator, serialized by name under the simulator's own
 * namespace. The numbers are implicit and run from Unknown 0 and Blank 1 up to YRamp 7, so
 * inserting a member shifts every later number.
 */
using System.Runtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Imaging.Simulator
{
	[DataContract(Name = "ImagePattern", Namespace = "http://acquisition.example/saturn/imaging/simulator")]
	[JsonConverter(typeof(StringEnumConverter))]
	public enum ImagePattern
	{
		[EnumMember]
		Unknown = 0,
		
		[EnumMember]
		Blank,
		
		[EnumMember]
		Diamond,
		
		[EnumMember]
		Grid,
		
		[EnumMember]
		XLine,

		[EnumMember]
		XRamp,

		[EnumMember]
		XYLine,

		[EnumMember]
		YLine,
		
		[EnumMember]
		YRamp,
	}
}
