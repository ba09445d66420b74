/*
 * A log4net appender that turns the message object of each logging event into compact JSON and
 * prefixes it with SentinelStringId. It forwards the result to the logger named SysLogger at a
 * severity mapped from the event's level. SentinelDeviceIdNotSet is the DeviceId that CommonFields
 * starts every message with.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel
{
    using log4net;
    using log4net.Appender;
    using log4net.Core;

    /// <summary>
    /// Sentinel logger class
    /// </summary>
    public class SentinelLogger : AppenderSkeleton
    {
        /// <summary>
        /// Appends a sentinel message to the journal log.
        /// </summary>
        /// <param name="loggingEvent">LoggingEvent</param>
        protected override void Append(LoggingEvent loggingEvent)
        {
            // Null-valued properties are dropped, and Formatting.None keeps the JSON on a single
            // line after the prefix.
            string strMessageObj = SentinelLogger.SentinelStringId + Newtonsoft.Json.JsonConvert.SerializeObject(
                loggingEvent.MessageObject, Newtonsoft.Json.Formatting.None,
                new Newtonsoft.Json.JsonSerializerSettings
                { NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore });

            // Values are log4net Level.Value numbers: 10000 to 30000 go to Debug, 40000 to Info,
            // 50000 to Notice, 60000 to Warn, 70000 and 80000 to Error, and 90000, 110000 and
            // 120000 to Fatal. Any other value, such as 100000, hits default and nothing is
            // written.
            switch (loggingEvent.Level.Value)
            {
                case 10000:
                case 20000:
                case 30000:
                    SentinelLogger.journalLog.Debug(strMessageObj);
                    break;

                case 40000:
                    SentinelLogger.journalLog.Info(strMessageObj);
                    break;

                case 50000:
                    SentinelLogger.journalLog.Notice(strMessageObj);
                    break;

                case 60000:
                    SentinelLogger.journalLog.Warn(strMessageObj);
                    break;

                case 70000:
                case 80000:
                    SentinelLogger.journalLog.Error(strMessageObj);
                    break;

                case 90000:
                case 110000:
                case 120000:
                    SentinelLogger.journalLog.Fatal(strMessageObj);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Journal log name "SysLogger"
        /// </summary>
        private static readonly ILog journalLog = LogManager.GetLogger("SysLogger");

        /// <summary>
        /// The prefix when a string has been appended to the message
        /// </summary>
        public static readonly string SentinelStringId = "Sentinel: ";

        /// <summary>
        /// Default device id
        /// </summary>
        public static readonly string SentinelDeviceIdNotSet = "NotSet";
    }
}
