using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel.CurrentSettings
{
    /// <summary>
    /// Class to define an object for Setting in the Setting Message
    /// </summary>
    [DataContract(Name = "Setting", Namespace = "http://sentinel.example/saturn/common/sentinel/currentsettings")]
    [Serializable]
    public class Setting
    {
        /// <summary>
        /// Constant Setting Name
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "Key", Order = 1)]
        public String Key { get; set; }

        /// <summary>
        /// Value for that Setting
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "Value", Order = 1)]
        public String Value { get; set; }

        /// <summary>
        /// Parameterized COnstructor
        /// </summary>
        public Setting(string key, string value)
        {
            // Key and Value are stored unchanged; nothing enforces unique keys. Both members share
            // JSON Order 1, so the key-before-value order in the output is not fixed by the
            // attributes.
            this.Key = key;
            this.Value = value;
        }
    }
}
