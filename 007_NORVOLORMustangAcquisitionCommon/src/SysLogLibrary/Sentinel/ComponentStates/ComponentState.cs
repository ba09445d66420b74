using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel.ComponentStates
{
    /// <summary>
    /// Class to define an object for Component State in the Component State Message
    /// </summary>
    [DataContract(Name = "ComponentState", Namespace = "http://sentinel.example/saturn/common/sentinel/componentstates")]
    [Serializable]
    public class ComponentState
    {
        /// <summary>
        /// Unique component CODE for identifying the component
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "ComponentCode", Order = 1)]
        public String ComponentCode { get; set; }

        /// <summary>
        /// Value
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "Value", Order = 1)]
        public String Value { get; set; }

        /// <summary>
        /// Parameterized Constructor
        /// </summary>
        public ComponentState(string componentCode, string value)
        {
            // Values are stored as given. ComponentCode and Value both use JSON Order 1, so the
            // attributes leave their order in the output undefined.
            this.ComponentCode = componentCode;
            this.Value = value;
        }
    }
}
