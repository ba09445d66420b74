/*
 * Carries one journal operation request: a RequestType code, an optional string argument, a
 * connection option and a result slot. Two bits inside the type code classify each request, and
 * the static helpers test them. Bit 0x100 marks requests after which the connection closes once
 * zero is received, and bit 0x8000 marks requests whose data is JSON.
 */
using System;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary
{
    // class used to issue opertion of sentinel log journal.

    // Our goal is, we will not be tied to any spercific system cmds.
    // 
    [Serializable]
    [DataContract(Name = "LogJournalRequests", Namespace = "http://vendor.example/saturn/common/sentinel")]
    public class LogJournalRequests
    {
        private const int ConnClosesAfterZeroReceivedFlag = 0x000100;
        private const int JsonTypeFlag = 0x008000;

        public enum RequestType
        {
            JournalIllegalRequest   = 0x000000,
            JournalDiskUsage   = 0x000112,      // hex 112
            JournalControl     = 0x000113,      // hex 113
            JournalCleanupLogs = 0x000114,
            JournalCleanupOldLogs = 0x000115,
            JournalRotateLogs = 0x000116,
            JournalDeleteOldLogs = 0x000117,
            JournalGetLogList = 0x000118,

            JournalGetLogBootID = 0x008019,
            JournalGetAllLogs = 0x00801A,

            JournalGetLogFromNow = 0x00801B
        }

        public enum RequestOption
        {
            IllegalReqOpt = 0x00,
            CloseIfNoDataReqOpt = 0x01,
            KeepConnOpenReqOpt = 0x02,
        }

        public RequestType type { get; set; }

        public string Arg { get; set; }

        public RequestOption ReqOpt { get; set; }

        public LogOpertionResult.ResultValue Result { get; set; }

        /// <summary>
        /// The 0x11x types, 0x112 to 0x118, have bit 0x100 set and return true; 0x8019, 0x801A,
        /// 0x801B and the illegal value 0 do not.
        /// </summary>
        public static bool LogConnCLosesAfterZeroReceived(RequestType type)
        {
            return (((int)type & ConnClosesAfterZeroReceivedFlag) == ConnClosesAfterZeroReceivedFlag);
        }

        /// <summary>
        /// Only the 0x80xx types, such as JournalGetAllLogs = 0x801A, return true; for example
        /// 0x112 &amp; 0x8000 is 0.
        /// </summary>
        public static bool LogIsJsonFormat(RequestType type)
        {
            return (((int)type & JsonTypeFlag) == JsonTypeFlag);
        }

        public LogJournalRequests(RequestType type, string arg, RequestOption reqOpt)
        {
            this.ReqOpt = reqOpt;
            this.type = type;
            this.Arg = arg;
        }

        /// <summary>
        /// Arg stays null for requests that take no argument.
        /// </summary>
        public LogJournalRequests(RequestType type, RequestOption reqOpt)
        {
            this.ReqOpt = reqOpt;
            this.type = type;
            this.Arg = null;
        }
    }
}
