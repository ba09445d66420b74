/*
 * Functional test kind, numbered implicitly as Unknown 0, Acquiring 1 and Moving 2, so inserting a
 * member earlier shifts the later numbers.
 */
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.FunctionalTest
{
	[DataContract(Name = "CasTestType", Namespace = "http://acquisition.example/saturn/common/functionaltest")]
	public enum CasTestType
	{
		[EnumMember]
		Unknown = 0,
		[EnumMember]
		Acquiring,
		[EnumMember]
		Moving,
	}
}
