/*
 * Records an operator's task between a start and an end time, all as caller-supplied strings. Each
 * of the two constructors sets MessageType itself, because the four-argument one does not chain to
 * the parameterless one.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel.Operation
{
    using System;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    /// <summary>
    /// Operation message class
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://sentinel.example/saturn/common/sentinel/operation", Name = "OperationMessage")]
    public class OperationMessage : CommonFields
    {
        /// <summary>
        /// Initializes a new instance of the OperationMessage class.
        /// </summary>
        public OperationMessage()
        {
            this.MessageType = "OperationMessage";
        }

        /// <summary>
        /// Stores the arguments as given; nothing checks that either date is valid or that
        /// startDate comes before endDate.
        /// </summary>
        public OperationMessage(string operatorCode, string startDate, string endDate, string task)
        {
            this.MessageType = "OperationMessage";
            this.OperatorCode = operatorCode;
            this.StartDateTime = startDate;
            this.EndDateTime = endDate;
            this.Task = task;
        }

        /// <summary>
        /// Required by the data contract, but the parameterless constructor leaves it null until
        /// the caller sets it.
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "OperatorCode", Order = 8)]
        public string OperatorCode { get; set; }

        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "StartDateTime", Order = 8)]
        public string StartDateTime { get; set; }

        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "EndDateTime", Order = 8)]
        public string EndDateTime { get; set; }

        /// <summary>
        /// Optional; when null it is left out of the logger's JSON.
        /// </summary>
        [DataMember(IsRequired = false)]
        [JsonProperty(PropertyName = "Task", Order = 8)]
        public string Task { get; set; }
    }
}
