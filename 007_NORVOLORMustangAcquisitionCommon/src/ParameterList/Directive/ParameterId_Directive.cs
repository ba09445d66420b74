namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ParameterList.Directive
{
	/// <summary>
	/// Directive codes sit at the top of the byte range, with EndOfData at 0xFF.
	/// </summary>
	public enum ParameterId_Directive
	{
		Unknown = 0,
		Bookmark = 0xF0,
		Event = 0xFB,
		FunctionalComponentId = 0xFD,
		Pause = 0xFE,
		EndOfData = 0xFF,
	}
}
