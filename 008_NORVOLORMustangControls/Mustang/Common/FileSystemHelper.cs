using System;
using System.IO;

namespace NORVOLOR.Mustang.Common
{
    /// <summary>
    /// File system error checks.
    /// </summary>
    public static class FileSystemHelper
    {
        private const int ErrorHandleDiskFull = 0x27;
        private const int ErrorDiskFull = 0x70;

        /// <summary>True when the exception, or one inside it, says the disk is full.</summary>
        public static bool IsDiskFullError(Exception exception)
        {
            for (var e = exception; e != null; e = e.InnerException)
            {
                var code = e.HResult & 0xFFFF;
                if (e is IOException && (code == ErrorHandleDiskFull || code == ErrorDiskFull))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
