/*
 * Describes a single named event raised by a component, with free-text data and a timestamp taken
 * when the object is created. The constructor fills MessageType and EventDateTime, and the caller
 * sets ComponentCode, EventName and Data before logging it.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel.Event
{
    using System;
    using System.Globalization;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    /// <summary>
    /// Event message class
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://sentinel.example/saturn/common/sentinel/event", Name = "EventMessage")]
    public class EventMessage : CommonFields
    {
        /// <summary>
        /// Initializes a new instance of the EventMessage class.
        /// </summary>
        public EventMessage()
        {
            this.MessageType = "EventMessage";
            // Local time of construction, not of logging; day, hour, minute and second have two
            // digits but the month does not, so day 5 of month 3 at 14:07:09 gives
            // 05-3-YYYY-14-07-09 with the four-digit year for YYYY.
            this.EventDateTime = DateTime.Now.ToString("dd-M-yyyy-HH-mm-ss", CultureInfo.CurrentCulture);
        }

        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "ComponentCode", Order = 8)]
        public string ComponentCode { get; set; }
        
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "EventName", Order = 9)]
        public string EventName { get; set; }
        
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "EventDateTime", Order = 10)]
        public string EventDateTime { get; set; }
        
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "Data", Order = 11)]
        public string Data { get; set; }
    }
}
