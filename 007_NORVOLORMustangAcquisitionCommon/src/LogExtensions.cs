namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn
{
    using log4net;
    using log4net.Core;

    /// <summary>
    /// Logging at levels that <see cref="ILog"/> has no method for.
    /// </summary>
    public static class LogExtensions
    {
        /// <summary>
        /// Logs a message at the Notice level (between Info and Warn).
        /// </summary>
        public static void Notice(this ILog log, object message)
        {
            log.Logger.Log(typeof(LogExtensions), Level.Notice, message, null);
        }
    }
}
