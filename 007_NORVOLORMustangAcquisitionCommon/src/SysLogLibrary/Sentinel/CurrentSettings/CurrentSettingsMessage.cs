using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel.CurrentSettings
{
    /// <summary>
    /// Class to define a structure for Current Setting Message
    /// </summary>
    [DataContract(Name = "CurrentSettingsMessage", Namespace = "http://sentinel.example/saturn/common/sentinel/currentsettings")]
    [Serializable]
    public class CurrentSettingsMessage : CommonFields
    {
        /// <summary>
        /// Constant settings of given SPOT
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "Settings", Order = 9)]
        private List<Setting> settings;

        /// <summary>
        /// Datetime at which setting of given SPOT
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "DateTime", Order = 8)]
        public String DateTime { get; set; }


        /// <summary>
        /// Parameterless Constructor
        /// </summary>
        public CurrentSettingsMessage()
        {
            // This MessageType text identifies the message to the receiver and must not change.
            // The list starts empty so AddCurrentSetting can be called straight away.
            MessageType = "CurrentSettingsMessage";
            settings = new List<Setting>();
        }

        /// <summary>
        /// Function to Add Setting to the List
        /// </summary>
        public void AddCurrentSetting(SetMode mode, params Setting[] settings)
        {
            // With ModeReset the previous settings are dropped; otherwise the new settings follow
            // the old ones, duplicate keys included.
            if (mode == SetMode.ModeReset)
            {
                this.settings.Clear();
            }

            // A null params array makes AddRange throw.
            this.settings.AddRange(settings);
        }
    }
}
