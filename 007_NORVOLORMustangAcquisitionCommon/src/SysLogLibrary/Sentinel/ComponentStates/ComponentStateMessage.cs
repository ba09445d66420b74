using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel.SpotTelemetry;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel.ComponentStates
{
    /// <summary>
    /// Class to define a structure for Component State Message
    /// </summary>
    [DataContract(Name = "ComponentStateMessage", Namespace = "http://sentinel.example/saturn/common/sentinel/componentstates")]
    [Serializable]
    public class ComponentStateMessage : CommonFields
    {
        /// <summary>
        /// List of componenet measuremnt object
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "ComponentMeasurements",Order = 11)]
        private List<SpotComponentMeasurement> componentMeasurements;

        /// <summary>
        /// List of component state object
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "ComponentStates",Order = 12)]
        private List<ComponentState> componentStates;

        /// <summary>
        /// Name of the event attributed to this message
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "EventName",Order = 8)]
        public String EventName { get; set; }

        /// <summary>
        /// Date and Time at which event occured
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "EventDateTime",Order = 9)]
        public String EventDateTime { get; set; }

        /// <summary>
        /// Indication if the states are initial states at startup
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "IsInitialState",Order = 10)]
        public Byte IsInitialState { get; set; }

        /// <summary>
        /// Parameterless Constructor
        /// </summary>
        public ComponentStateMessage()
        {
            // This MessageType text identifies the message to the receiver and must not change.
            // Both lists start empty, so each is serialized as an empty array when unused.
            MessageType = "ComponentStateMessage";
            componentMeasurements = new List<SpotComponentMeasurement>();
            componentStates = new List<ComponentState>();
        }

        /// <summary>
        /// Function to Add multiple Component Measurements
        /// </summary>
        /// <param name="mode">MAode to reset or clear</param>
        /// <param name="measurements">Array of Measuraments</param>
        public void AddComponentMeasurement(SetMode mode, params SpotComponentMeasurement[] measurements)
        {
            // ModeReset clears only the measurements; the states list is left as it is.
            if (mode == SetMode.ModeReset)
            {
                componentMeasurements.Clear();
            }

            // A null params array makes AddRange throw.
            componentMeasurements.AddRange(measurements);
        }

        /// <summary>
        /// Function to Add multiple Component States
        /// </summary>
        public void AddComponentState(SetMode mode, params ComponentState[] compoStates)
        {
            // ModeReset clears only the states; the measurements list is left as it is.
            if (mode == SetMode.ModeReset)
            {
                this.componentStates.Clear();
            }
            componentStates.AddRange(compoStates);
        }
    }
}
