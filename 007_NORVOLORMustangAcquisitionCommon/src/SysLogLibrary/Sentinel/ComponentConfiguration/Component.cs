using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel.ComponentConfiguration
{
    /// <summary>
    /// Class to define an object for Component in the Component Configuration Message
    /// </summary>
    [DataContract(Name = "Component", Namespace = "http://sentinel.example/saturn/common/sentinel/componentconfiguration")]
    [Serializable]
    public class Component
    {
        /// <summary>
        /// Unique Code for identifying the Component
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "ComponentCode", Order = 1)]
        public String ComponentCode { get; set; }

        /// <summary>
        /// Name of the COmponent
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "ComponentName", Order = 2)]
        public String ComponentName { get; set; }

        /// <summary>
        /// Serial number of the component, unique per class of component
        /// </summary>
        [DataMember(IsRequired = false)]
        [JsonProperty(PropertyName = "SerialNumber", Order = 3)]
        public String SerialNumber { get; set; }

        /// <summary>
        /// Measurement or value units
        /// </summary>
        [DataMember(IsRequired = false)]
        [JsonProperty(PropertyName = "UnitsOfMeasure", Order = 4)]
        public String UnitsOfMeasure { get; set; }

        /// <summary>
        /// Extra properties and sub-properties
        /// </summary>
        [DataMember(IsRequired = false)]
        [JsonProperty(PropertyName = "Properties", Order = 5)]
        private List<KeyValuePair<string, string>> Properties { get; set; }

        /// <summary>
        /// list of embeded components
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "Components", Order = 6)]
        private List<Component> components;

        /// <summary>
        /// Parameterless Constructor
        /// </summary>
        public Component()
        {
            // Both lists are created in every constructor, so AddComponent and AddProperties never
            // meet a null list.
            this.components = new List<Component>();
            this.Properties = new List<KeyValuePair<string, string>>();
        }

        /// <summary>
        /// Parameterized Constructor
        /// </summary>
        public Component(String componentCode, String componentName, String unitOfMeasure)
        {
            // SerialNumber is left null here; it is optional in the contract, and Newtonsoft
            // writes it as null unless the serializer settings skip null values.
            this.ComponentCode = componentCode;
            this.ComponentName = componentName;
            this.UnitsOfMeasure = unitOfMeasure;
            this.Properties = new List<KeyValuePair<string, string>>();
            this.components = new List<Component>();
        }

        /// <summary>
        /// Method to Add multiple Components
        /// </summary>
        /// <param name="mode">Mode to set the clear flag</param>
        /// <param name="components">Array of Components</param>
        public void AddComponent(SetMode mode, params Component[] components)
        {
            // ModeReset clears the children before adding; any other mode appends.
            if (mode == SetMode.ModeReset)
            {
                this.components.Clear();
            }

            // Components nest, so the output depth follows how deeply children are added. Adding a
            // component to itself makes a cycle that serialization cannot complete.
            this.components.AddRange(components);
        }


        /// <summary>
        /// Method to Add multiple Properties
        /// </summary>
        /// <param name="mode">Mode to set the clear flag</param>
        /// <param name="properties">Array of Properties</param>
        public void AddProperties(SetMode mode, params KeyValuePair<string, string>[] properties)
        {
            // Properties is a private property, and its JsonProperty attribute lets Newtonsoft
            // include it anyway. Each pair serializes as an object with Key and Value fields.
            if (mode == SetMode.ModeReset)
            {
                this.Properties.Clear();
            }

            // Repeated keys are kept as separate pairs, because this is a list rather than a
            // dictionary.
            this.Properties.AddRange(properties);
        }
    }
}
