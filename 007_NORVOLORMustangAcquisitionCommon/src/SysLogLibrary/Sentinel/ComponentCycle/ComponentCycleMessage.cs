using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel.ComponentCycle
{
    /// <summary>
    /// Class for defining a structure for Component Cycle Message
    /// </summary>
    [DataContract(Name = "ComponentCycleMessage", Namespace = "http://sentinel.example/saturn/common/sentinel/componentcycle")]
    [Serializable]
    public class ComponentCycleMessage : CommonFields
    {
        /// <summary>
        /// Unique component CODE for identifying the component
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "ComponentCode", Order = 8)]
        public String ComponentCode { get; set; }

        /// <summary>
        /// Open or Close Cycle
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "CycleState", Order = 9)]
        public ComponentCycleType.Name CycleState { get; set; }

        /// <summary>
        /// Coorelation Identifier for this component cycle.
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "CycleIdentifier", Order = 10)]
        public String CycleIdentifier { get; set; }

        /// <summary>
        /// Date and Time at which cycle was opened
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "OpenDateTime", Order = 11)]
        public String OpenDateTime { get; set; }

        /// <summary>
        /// Date and Time at which cycle was closed
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "CloseDateTime", Order = 12)]
        public String CloseDateTime { get; set; }

        /// <summary>
        /// Correlation Identifier of the message that opened the cycle
        /// </summary>
        [DataMember(IsRequired = false)]
        [JsonProperty(PropertyName = "OpenMessageId", Order = 13)]
        public Int32 OpenMessageId { get; set; }

        /// <summary>
        /// Cycle Traiggering Event Object when the cycle opens
        /// </summary>
        [DataMember(IsRequired = false)]
        [JsonProperty(PropertyName = "OpenTriggeringEvent", Order = 14)]
        public CycleTriggeringEvent OpenTriggeringEvent { get; set; }

        /// <summary>
        /// Cycle Triggering event when the cycle closes. Optional aspet    
        /// </summary>
        [DataMember(IsRequired = false)]
        [JsonProperty(PropertyName = "CloseTriggeringEvent", Order = 15)]
        public CycleTriggeringEvent CloseTriggeringEvent { get; set; }

        /// <summary>
        /// If false then the cycle ended because a different cycle started, and the cycle that ended may not have achieved its expected state. 
        /// </summary>
        [DataMember(IsRequired = false)]
        [JsonProperty(PropertyName = "ReportOnExpectedState", Order = 16)]
        public Byte ReportOnExpectedState { get; set; }

        /// <summary>
        /// Parameterless Constructor
        /// </summary>
        public ComponentCycleMessage()
        {
            // Only MessageType is set. The triggering events stay null, and the Byte and Int32
            // fields stay 0 until the caller assigns them, so an unset ReportOnExpectedState is
            // written as 0.
            MessageType = "ComponentCycleMessage";
        }
    }

    /// <summary>
    /// Class to define structure for Cycle Triggering Event
    /// </summary>
    [DataContract(Name = "CycleTriggeringEvent", Namespace = "http://sentinel.example/saturn/common/sentinel/componentcycle")]
    [Serializable]
    public class CycleTriggeringEvent
    {
        /// <summary>
        /// Unique component CODE for identifying the component which raised the event
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "ComponentCode", Order = 1)]
        public String ComponentCode { get; set; }

        /// <summary>
        /// Name of the event that triggered the cycle opening or closing
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "EventName", Order = 2)]
        public String EventName { get; set; }

        /// <summary>
        /// Date and Time at which the the event occured
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "EventDateTime", Order = 3)]
        public String EventDateTime { get; set; }

        /// <summary>
        /// Additional event triggering data (e.g. error values, etc.)
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "Data", Order = 4)]
        public String Data { get; set; }
    }
}
