/*
 * Holds the log service port numbers as constants, with zero marking invalid; const values are
 * compiled into callers.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary
{
    public static class LogServicePorts
    {
        public const int LogServicePortInvalid = 0;
        public const int LogDataPortNum = 5000;
        public const int LogControlPortNum = 5005;
    }
}
