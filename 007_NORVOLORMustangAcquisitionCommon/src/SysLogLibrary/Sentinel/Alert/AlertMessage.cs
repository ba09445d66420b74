using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel.Alert
{
    /// <summary>
    /// Class to define a structure for Alert Message
    /// </summary>
    [DataContract(Name = "AlertMessage", Namespace = "http://sentinel.example/saturn/common/sentinel/alert")]
    [Serializable]
    public class AlertMessage : CommonFields
    {
        /// <summary>
        /// Opptional description of action(s) the system is or will perform to mitigate the alert condition
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "ActionsTaken", Order = 17)]
        private List<ActionsTaken> actionsTaken;

        /// <summary>
        /// DateTime at which Alert Message was created
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "AlertDateTime", Order = 9)]
        public String AlertDateTime { get; set; }

        /// <summary>
        /// Name of alert
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "AlertName", Order = 10)]
        public String AlertName { get; set; }

        /// <summary>
        /// 	Alern message written in human readable language
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "AlertMessage", Order = 11)]
        public String AlertMsg { get; set; }

        /// <summary>
        /// Data related to the alert
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "AlertData", Order = 12)]
        public String AlertData { get; set; }

        /// <summary>
        /// Uniquely identifies the component whose state triggered this alert 
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "ComponentCode", Order = 13)]
        public String ComponentCode { get; set; }

        /// <summary>
        /// Process related to the alert
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "Process", Order = 14)]
        public String Process { get; set; }

        /// <summary>
        /// Severity of Alert [0 => unknown, 1 => warning, 2 => error, 3 => fatal]
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "Severity", Order = 15)]
        public Byte Severity { get; set; }

        /// <summary>
        /// If a human response is required or not
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "ResponseRequired", Order = 16)]
        public Byte ResponseRequired { get; set; }

        /// <summary>
        /// Parameterless Constructor
        /// </summary>
        public AlertMessage()
        {
            // This MessageType text identifies the message to the receiver and must not change.
            MessageType = "AlertMessage";
            // This uses UTC time, and the format puts a literal Z after it; an example value is
            // 2020-01-02T03:04:05Z. The value is fixed when the message is built, not when it is
            // sent. The caller can overwrite it.
            AlertDateTime = System.DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
            // ActionsTaken is serialized as an empty array when no actions are added, even though
            // its own comment calls it optional.
            actionsTaken = new List<ActionsTaken>();
        }

        /// <summary>
        /// Function to Add an Action to the ACtion List
        /// </summary>
        public void AddActionTaken(SetMode mode, params ActionsTaken[] actions)
        {
            // ModeReset replaces the earlier actions; any other mode appends to them.
            if (mode == SetMode.ModeReset)
            {
                this.actionsTaken.Clear();
            }

            this.actionsTaken.AddRange(actions);
        }
    }
} 
