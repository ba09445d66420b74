/*
 * Functional test channel connector, numbered implicitly as Unknown 0, Ed 1 and MultiEd 2; adding
 * a member before the end shifts these numbers.
 */
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.FunctionalTest
{
	[DataContract(Name = "EdChannelConnector", Namespace = "http://acquisition.example/saturn/common/functionaltest")]
	public enum EdChannelConnector
	{
		[EnumMember]
		Unknown = 0,
		[EnumMember]
		Ed,
		[EnumMember]
		MultiEd,
	}
}
