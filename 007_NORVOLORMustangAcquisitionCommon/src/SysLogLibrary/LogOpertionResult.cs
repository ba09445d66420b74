/*
 * Groups the log operation outcome codes under a static class as the nested ResultValue enum,
 * numbered explicitly from zero, where zero, the default, means invalid.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary
{
    public static class LogOpertionResult
    {
        public enum ResultValue
        {
            OperationInvalidError = 0,
            OperationNotYetImplemented = 1,
            OperationCompleted = 2,
            OperationSucceeded = 3,
            OperationFailed = 4,
            OperationCancelled = 5,
            OperationWouldBlock = 6,
            OperationBadArg = 7,
            OperationServerNotResponding = 8,
        }
    }
}
