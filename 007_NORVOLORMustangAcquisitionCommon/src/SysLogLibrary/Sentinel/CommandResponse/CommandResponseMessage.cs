using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel.CommandResponse
{
    /// <summary>
    /// Class to define a structure for Command and Result Message
    /// </summary>
    [DataContract(Name = "CommandResponseMessage", Namespace = "http://sentinel.example/saturn/common/sentinel/commandresponse")]
    [Serializable]
    public class CommandResponseMessage : CommonFields
    {
        /// <summary>
        /// Datetime at which command and response message created for given SPOT
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "DateTime", Order = 8)]
        public String DateTime { get; set; }

        /// <summary>
        /// Unique identification if the command (request) that this response is for
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "MessageReceivedId", Order = 9)]
        public String MessageReceivedId { get; set; }

        /// <summary>
        /// 	MessageType of command for which respond message is received
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "ReceivedMessageType", Order = 10)]
        public String ReceivedMessageType { get; set; }

        /// <summary>
        /// Date and time that the command was execute
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "ExecutionDateTime", Order = 11)]
        public String ExecutionDateTime { get; set; }

        /// <summary>
        /// 0 if the request executed without error. Any non-zero value indicates an error condition.
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "ErrorCode", Order = 12)]
        public Byte ErrorCode { get; set; }

        /// <summary>
        /// Additional info about the execution results
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "ExecutionResultMessage", Order = 13)]
        public String ExecutionResultMessage { get; set; }

        /// <summary>
        /// Parameterless Constructor
        /// </summary>
        public CommandResponseMessage()
        {
            // Only MessageType is set. ErrorCode starts at 0, which its own comment reads as
            // success, so a response that never sets it reports no error.
            MessageType = "CommandResponseMessage";
        }
    }
}
