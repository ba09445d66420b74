/*
 * Bookmark identifiers; zero is Unknown and only one bookmark is defined.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ParameterList.Directive
{
	public enum ParameterListBookmarkId
	{
		Unknown = 0,
		EndOfInitialConfiguration = 0x01,
	}
}
