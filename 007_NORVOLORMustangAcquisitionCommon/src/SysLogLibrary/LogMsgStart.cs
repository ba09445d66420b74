using System;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary
{
    // this class is the initial "handshake" between client and server applications
    // this the client sents this object to server. to negotiate the comm protocol.
    [Serializable]
    [DataContract(Name = "LogMsgStart", Namespace = "http://vendor.example/saturn/common/sentinel")]
    public class LogMsgStart
    {
        /// <summary>
        /// The client compares this exactly with the server's Version, so change it whenever the
        /// wire format changes.
        /// </summary>
        public const string LogServicesVersion = "2.0";

        /// <summary>
        /// Get-only, but BinaryFormatter serializes the backing field, so the sender's value
        /// reaches the receiver.
        /// </summary>
        public string Version { get; }

        public LogFormatter.LogCompressType LogCompressed { get; set; }

        public string SystemName { get; set; }

        public object LogArgs { get; set; }

        public LogFormatter.LogMsgType LogType { get; set; }

        public int TimeoutInMilliseconds { get; set; }

        // the server sent this as response to the client's LogMsgStart request.
        public LogMsgStart(LogFormatter.LogCompressType doCompression)
        {
            Version = LogServicesVersion;
            SystemName = System.Environment.MachineName;
            LogCompressed = doCompression;
        }


        /// <summary>
        /// Client request: LogCompressed stays 0 (LogFormatInvalid), and the server's reply decides
        /// it.
        /// </summary>
        public LogMsgStart(Object logArgs, LogFormatter.LogMsgType logType, int timeoutInMilliSeconds)
        {
            Version = LogServicesVersion;
            SystemName = System.Environment.MachineName;
            LogArgs = logArgs;
            LogType = logType;
            TimeoutInMilliseconds = timeoutInMilliSeconds;
        }

    }
}
