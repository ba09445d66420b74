/*
 * Functional test expansion port load, numbered implicitly as Unknown 0, High 1, Low 2, Medium 3
 * and None 4. After Unknown the order is alphabetical, not by load size.
 */
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.FunctionalTest
{
	[DataContract(Name = "ExpansionPortOutputLoad", Namespace = "http://acquisition.example/saturn/common/functionaltest")]
	public enum ExpansionPortOutputLoad
	{
		[EnumMember]
		Unknown = 0,
		[EnumMember]
		High,
		[EnumMember]
		Low,
		[EnumMember]
		Medium,
		[EnumMember]
		None,
	}
}
