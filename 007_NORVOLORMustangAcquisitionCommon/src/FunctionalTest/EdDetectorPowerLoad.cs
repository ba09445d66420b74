/*
 * Functional test power load, numbered implicitly as Unknown 0, High 1, Low 2 and Overload 3. It
 * has no JsonConverter, so Json.NET writes the numbers.
 */
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.FunctionalTest
{
	[DataContract(Name = "EdDetectorPowerLoad", Namespace = "http://acquisition.example/saturn/common/functionaltest")]
	public enum EdDetectorPowerLoad
	{
		[EnumMember]
		Unknown = 0,
		[EnumMember]
		High,
		[EnumMember]
		Low,
		[EnumMember]
		Overload,
	}
}
