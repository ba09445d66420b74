/*
 * Lists firmware update command codes with explicit values from zero to seven.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.FirmwareUpdate
{
	public enum UpdateCommand
	{
		Unknown = 0,
		Connect = 1,
		Update = 2,
		Preview = 3,
		Succeeded = 4,
		Failed = 5,
		Aborted = 6,
		ProgressUpdate = 7
	};
}
