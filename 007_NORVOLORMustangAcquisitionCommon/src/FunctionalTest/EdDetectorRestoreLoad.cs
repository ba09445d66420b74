/*
 * Functional test restore load, numbered implicitly as Unknown 0, High 1, Low 2 and None 3, so
 * None is a separate value from the Unknown default.
 */
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.FunctionalTest
{
	[DataContract(Name = "EdDetectorRestoreLoad", Namespace = "http://acquisition.example/saturn/common/functionaltest")]
	public enum EdDetectorRestoreLoad
	{
		[EnumMember]
		Unknown = 0,
		[EnumMember]
		High,
		[EnumMember]
		Low,
		[EnumMember]
		None,
	}
}
