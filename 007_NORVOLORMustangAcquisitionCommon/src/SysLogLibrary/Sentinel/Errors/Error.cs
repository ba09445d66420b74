using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel.Errors
{
    /// <summary>
    /// Object class for putting the Errors
    /// </summary>
    [DataContract(Name = "Error", Namespace = "http://sentinel.example/saturn/common/sentinel/errors")]
    [Serializable]
    public class Error
    {
        /// <summary>
        /// Date and Time at which the error occured
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "DateTime", Order = 1)]
        public String DateTime { get; set; }

        /// <summary>
        ///Error message
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "Message", Order = 2)]
        public String Message { get; set; }

        /// <summary>
        /// Parameteried Constructor
        /// </summary>
        /// <param name="dateTime">Date and Time at which the error occured</param>
        /// <param name="message">Error Message</param>
        public Error(string dateTime, string message)
        {
            // The constructor stores both values as given, with no format check; DateTime is a
            // plain string, so the caller decides its text format. Both members are marked
            // IsRequired, so a data contract serializer expects them to be present when reading.
            this.DateTime = dateTime;
            this.Message = message;
        }
    }
}
