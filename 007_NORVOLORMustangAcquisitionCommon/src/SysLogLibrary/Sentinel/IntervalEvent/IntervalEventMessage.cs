/*
 * Reports event counts gathered over a time interval. The constructor creates an empty Interval,
 * whose bounds the caller fills through the Interval property. It also creates an empty list of
 * EventCount entries that grows only through the AddEventCount overloads. The list has no getter
 * and leaves the object only through serialization.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel.IntervalEvent
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    /// <summary>
    /// Interval event message class
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://sentinel.example/saturn/common/sentinel/intervalevent", Name = "IntervalEventMessage")]
    public class IntervalEventMessage : CommonFields
    {
        /// <summary>
        /// Initializes a new instance of the IntervalEventMessage class.
        /// </summary>
        public IntervalEventMessage()
        {
            this.MessageType = "IntervalEventMessage";
            this.Interval = new Interval();
            this.eventCount = new List<EventCount>();
        }

        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "Interval", Order = 8)]
        public Interval Interval { get; set; }

        /// <summary>
        /// Entries are appended in call order and never merged, so two entries for the same
        /// component and event name both appear in the output.
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "EventCount", Order = 9)]
        private List<EventCount> eventCount;

        /// <summary>
        /// Stores the given instance itself, so later changes to it show in the message; a null
        /// argument is added as a null entry.
        /// </summary>
        public void AddEventCount(EventCount eventCount)
        {
            this.eventCount.Add(eventCount);
        }

        public void AddEventCount(string componentCode, string eventName, int count, string data)
        {
            EventCount newEventCount = new EventCount(componentCode, eventName, count, data);
            this.eventCount.Add(newEventCount);
        }

        /// <summary>
        /// Leaves Data null, which the logger's JSON output omits.
        /// </summary>
        public void AddEventCount(string componentCode, string eventName, int count)
        {
            EventCount newEventCount = new EventCount(componentCode, eventName, count);
            this.eventCount.Add(newEventCount);
        }
    }
}
