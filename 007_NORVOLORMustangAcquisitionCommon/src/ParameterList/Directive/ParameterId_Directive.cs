/*
 * Numeric identifiers for directive parameters, packed at the top of the byte range from 0xEB to
 * 0xFF, with 0xF8 to 0xFA and 0xFC unassigned.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ParameterList.Directive
{
	public enum ParameterId_Directive
	{
		Unknown = 0,
		Cancel = 0xEB,
		WaitForUpload = 0xEC,
		PerformPeriodicReset = 0xED,
		DetectorTransfer = 0xEE,
		SecondaryTransfer = 0xEF,
		Bookmark = 0xF0,
		Checkpoint = 0xF1,
		Exit = 0xF2,
		Jump = 0xF3,
		Branch = 0xF4,
		BranchOnDataCondition = 0xF5,
		CountDown = 0xF6,
		Call = 0xF7,
		Event = 0xFB,
		FunctionalComponentId = 0xFD,
		Pause = 0xFE,
		EndOfData = 0xFF,
	}
}
