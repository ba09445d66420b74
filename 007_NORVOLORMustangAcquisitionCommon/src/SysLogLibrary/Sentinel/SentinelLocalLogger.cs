/*
 * Writes each log4net event it receives to its own file. The event's message object is serialized
 * to JSON with null values omitted and prefixed with SentinelLogger.SentinelStringId. The result
 * is stored under a new GUID-based name in a folder below the machine-wide application data
 * directory.
 */
using System.IO;
using System.Reflection;
using log4net;
using log4net.Appender;
using log4net.Core;
using Newtonsoft.Json;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel
{
    public class SentinelLocalLogger : AppenderSkeleton
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly string Altedex = "Sample Vendor";
        private static readonly string LocalLogPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
        private static readonly string LogFolder = "LocalSentinelLogs";
        /// <summary>
        /// Settable at runtime. Append reads it for every event, so a change applies to the next
        /// event. Append does not create this folder, so the folder must exist before events
        /// arrive.
        /// </summary>
        public static string LocalLogDestinationPath { get; set; } = Path.Combine(LocalLogPath, Altedex, LogFolder);

        protected override void Append(LoggingEvent loggingEvent)
        {
            var sentinelLogString = SentinelLogger.SentinelStringId + JsonConvert.SerializeObject(
                                        loggingEvent.MessageObject, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            // A fresh GUID per event gives every message a separate file with no extension, so no
            // two events share or overwrite a file.
            string sentinelLogFileName = $"SentinelLog_{System.Guid.NewGuid()}";

            string sentinelLogFilePath = Path.Combine(LocalLogDestinationPath, sentinelLogFileName);

            Log.Debug($"[SentinelLocalLogger] Message saved in {sentinelLogFilePath}: {sentinelLogString}");

            using (StreamWriter sw = new StreamWriter(sentinelLogFilePath))
            {
                sw.WriteLine(sentinelLogString);
            }
        }
    }
}
