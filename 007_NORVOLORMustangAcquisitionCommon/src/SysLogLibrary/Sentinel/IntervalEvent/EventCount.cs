/*
 * Records how many times a named event occurred for a component, with optional extra data.
 * IntervalEventMessage collects these entries in a list.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel.IntervalEvent
{
    using System;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    /// <summary>
    /// Event count class
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://sentinel.example/saturn/common/sentinel/intervalevent", Name = "EventCount")]
    public class EventCount
    {
        
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "ComponentCode", Order = 1)]
        public string ComponentCode { get; set; }

        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "EventName", Order = 2)]
        public string EventName { get; set; }

        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "Count", Order = 3)]
        public int Count { get; set; }

        /// <summary>
        /// Optional; when null, SentinelLogger's JSON output leaves the property out because it
        /// ignores null values.
        /// </summary>
        [DataMember(IsRequired = false)]
        [JsonProperty(PropertyName = "Data", Order = 4)]
        public string Data { get; set; }
        
        /// <summary>
        /// Leaves every property at its default: null strings and a Count of zero.
        /// </summary>
        public EventCount() 
        { 
        }

        /// <summary>
        /// Same as the four-argument constructor with null data; Count is stored as given, with no
        /// range check.
        /// </summary>
        public EventCount(string componentCode, string eventName, int count)
        {
            this.ComponentCode = componentCode;
            this.EventName = eventName;
            this.Count = count;
            this.Data = null;
        }

        public EventCount(string componentCode, string eventName, int count, string data)
        {
            this.ComponentCode = componentCode;
            this.EventName = eventName;
            this.Count = count;
            this.Data = data;
        }        
    }
}
