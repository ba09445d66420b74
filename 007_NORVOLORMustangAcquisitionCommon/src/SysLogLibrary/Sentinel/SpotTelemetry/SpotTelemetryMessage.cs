/*
 * Reports a snapshot of measurements across components, plus a list of components reported as
 * nominal. The constructor stamps MeasurementDateTime with the current UTC time and creates both
 * empty lists. Neither list has a getter, so callers add SpotComponentMeasurement groups and
 * nominal names only through the two Add methods. Both methods use the same reset-or-append rule.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel.SpotTelemetry
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    /// <summary>
    /// Spot telemetry message class
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://sentinel.example/saturn/common/sentinel/spottelemetry", Name = "SpotTelemetryMessage")]
    public class SpotTelemetryMessage : CommonFields
    {
        /// <summary>
        /// Initializes a new instance of the SpotTelemetryMessage class.
        /// </summary>
        public SpotTelemetryMessage()
        {
            this.MessageType = "SpotTelemetryMessage";
            // UTC time with a literal 'Z' suffix, formatted with the invariant culture.
            this.MeasurementDateTime = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
            this.nominalComponentMeasurements = new List<string>();
            this.componentMeasurements = new List<SpotComponentMeasurement>();
        }

        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "MeasurementDateTime", Order = 8)]
        public string MeasurementDateTime { get; set; }

        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "ComponentMeasurements", Order = 9)]
        private List<SpotComponentMeasurement> componentMeasurements;

        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "NominalComponentMeasurements", Order = 10)]
        private List<string> nominalComponentMeasurements;
        
        /// <summary>
        /// ModeReset clears the nominal list before appending; otherwise names go after the
        /// existing ones, duplicates included.
        /// </summary>
        public void AddNominalComponentMeasurements(SetMode mode, params string[] nominalComponents) 
        {
            if (mode == SetMode.ModeReset)
            {
                this.nominalComponentMeasurements.Clear();
            }

            this.nominalComponentMeasurements.AddRange(nominalComponents);
        }

        /// <summary>
        /// Adds the given instances themselves, so changing a SpotComponentMeasurement after adding
        /// it changes what is logged; a null array makes AddRange throw ArgumentNullException.
        /// </summary>
        public void AddComponentMeasurement(SetMode mode, params SpotComponentMeasurement[] compMeasurements)
        {
            if(mode == SetMode.ModeReset)
            {
                this.componentMeasurements.Clear();
            }

            this.componentMeasurements.AddRange(compMeasurements);
        }
    }
}
