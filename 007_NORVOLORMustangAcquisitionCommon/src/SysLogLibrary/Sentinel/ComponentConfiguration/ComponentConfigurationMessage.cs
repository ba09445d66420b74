using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel.ComponentConfiguration
{
    /// <summary>
    /// Class to define a structure for COmponent Configuration Message
    /// </summary>
    [DataContract(Name = "ComponentConfigurationMessage", Namespace = "http://sentinel.example/saturn/common/sentinel/componentconfiguration")]
    [Serializable]
    public class ComponentConfigurationMessage : CommonFields
    {
        /// <summary>
        /// DateTime at which component configuration message created for given SPOT
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "DateTime", Order = 8)]
        public String DateTime { get; set; }

        /// <summary>
        /// Machine Model of the given Spot of the NAS System
        /// </summary>
        [DataMember(IsRequired = false)]
        [JsonProperty(PropertyName = "MachineModel", Order = 9)]
        public String MachineModel { get; set; }

        /// <summary>
        /// Machine Serial Number of the given SPOT of the NAS System
        /// </summary>
        [DataMember(IsRequired = false)]
        [JsonProperty(PropertyName = "MachineSerialNumber", Order = 10)]
        public String MachineSerialNumber { get; set; }

        /// <summary>
        /// List Of Component 
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "Components", Order = 11)]
        private List<Component> components;

        /// <summary>
        /// Parameterless Constructor 
        /// </summary>
        public ComponentConfigurationMessage()
        {
            // This MessageType text identifies the message to the receiver, so it must stay
            // exactly as written. The list starts empty, so Components is written as an empty
            // array if nothing is added.
            MessageType = "ComponentConfigurtionMessage";
            this.components = new List<Component>();
        }

        /// <summary>
        /// Method to Add multiple Components
        /// </summary>
        /// <param name="mode">Mode to set the clear flag</param>
        /// <param name="components">Array of Components</param>
        public void AddComponent(SetMode mode, params Component[] components)
        {
            // ModeReset replaces the top-level components; otherwise the new ones are appended.
            // Children nested inside each component are left untouched either way.
            if (mode == SetMode.ModeReset)
            {
                this.components.Clear();
            }

            // The Component objects are added by reference, so later edits to them still show up
            // when the message is serialized.
            this.components.AddRange(components);
        }

    }
}
