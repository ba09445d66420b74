/*
 * Decodes fields of one journal entry given as a JSON object string. "p" becomes a syslog-style
 * priority name through a lookup table built in the constructor, "t" becomes a UTC DateTime, and
 * "m" is returned as the message text. Each helper parses the whole line again, so a line that is
 * not a JSON object throws from JObject.Parse.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary
{
    // this class deal with machine readable log content format.
    // Reworks may be needed when we deal with configurations of different paths when we move to
    // a real system.
    public class LogConvertJournalEntryFields
    {
        /// <summary>
        /// Keys follow insertion order, 0 through 7, so priority 0 maps to LOG_EMERG and 7 maps to
        /// LOG_DEBUG.
        /// </summary>
        public LogConvertJournalEntryFields()
        {
            int Idx = 0;
            LogJournalPriorityToDescr = new Dictionary<int, string>();
            // here we have a issue of platform homegeneousity
            LogJournalPriorityToDescr.Add(Idx++, "LOG_EMERG");
            LogJournalPriorityToDescr.Add(Idx++, "LOG_ALERT");
            LogJournalPriorityToDescr.Add(Idx++, "LOG_CRIT");
            LogJournalPriorityToDescr.Add(Idx++, "LOG_ERR");
            LogJournalPriorityToDescr.Add(Idx++, "LOG_WARNING");
            LogJournalPriorityToDescr.Add(Idx++, "LOG_NOTICE");
            LogJournalPriorityToDescr.Add(Idx++, "LOG_INFO");
            LogJournalPriorityToDescr.Add(Idx++, "LOG_DEBUG");
        }

        private Dictionary<int, string> LogJournalPriorityToDescr { get; }

        public void ConvertPriorityToDescr(string jsonLine, out string logLevelDescr)
        {
            JToken token = JObject.Parse(jsonLine);

            int logLevelVal = (int)token.SelectToken("p");
            // A value outside 0 to 7, such as {"p":9}, yields UNKNOWN_LOG_LEVEL instead of
            // throwing; {"p":3} yields LOG_ERR.
            if (LogJournalPriorityToDescr.ContainsKey(logLevelVal))
            { logLevelDescr = LogJournalPriorityToDescr[logLevelVal]; }
            else
            { logLevelDescr = "UNKNOWN_LOG_LEVEL"; }
        }

        public static void ConvertRtTimeStampToDate(double realtimeTimestamp, out DateTime dateString)
        {
            DateTime origin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // The timestamp is in microseconds, hence the division to milliseconds; 1,500,000
            // gives 1970-01-01 00:00:01.5, and the result stays in UTC.
            DateTime localizedTime = origin.AddMilliseconds(realtimeTimestamp / 1000);
            dateString = localizedTime;
        }

        public static void ConvertRtTimeStampeFromJsonStrnig(string jsonLine, out DateTime dateStr)
        {
            JToken token = JObject.Parse(jsonLine);
            // Casting "t" to long drops any fraction before the microsecond conversion.
            ConvertRtTimeStampToDate((long)token.SelectToken("t"), out dateStr);
        }
        public static void ExtractMessageFromJsonString(string jsonLine, out string msg)
        {
            JToken token = JObject.Parse(jsonLine);

            msg = (string)token.SelectToken("m");
        }
    }
}
