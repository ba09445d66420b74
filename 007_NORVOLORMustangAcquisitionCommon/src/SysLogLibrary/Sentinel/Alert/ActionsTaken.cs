using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel.Alert
{
    /// <summary>
    /// Class to define an object for Action in the Alert Message
    /// </summary>
    [DataContract(Name = "ActionsTaken", Namespace = "http://sentinel.example/saturn/common/sentinel/alert")]
    [Serializable]
    public class ActionsTaken
    {
        /// <summary>
        /// Description of the action that was or will be taken
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "Action")]
        public String Action { get; set; }

        /// <summary>
        /// Date and Time at which action was taken
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "ActionDateTime")]
        public String ActionDateTime { get; set; }

        /// <summary>
        /// Paramterized Constructor
        /// </summary>
        public ActionsTaken(string action, string date)
        {
            // The action and its time are stored unchanged. With no Order on the JSON attributes,
            // Newtonsoft writes these fields in its default member order.
            this.Action = action;
            this.ActionDateTime = date;
        }
    }
}
