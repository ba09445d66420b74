/*
 * Defines internal numeric failure categories; each value is set explicitly, and zero means no
 * error.
 */
namespace NORVOLOR.XSyncAcquisition
{
    internal enum ErrorCode
    {
        NoError = 0,
        AcquisitionError = 1,
        InvalidSetting = 2,
        SettingValidation = 3,
        AcquisitionStartError = 4,
        AcquisitionStopError = 5,
        AlreadyAcquiring = 6,
        DataError = 7,
        DetectorNotFound = 8,
        DetectorControl = 9
    }
}
