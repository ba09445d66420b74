/*
 * Groups instantaneous measurements for one component, optionally stamped with the time they were
 * taken, for inclusion in SpotTelemetryMessage. Measurements sit in a private list that only
 * AddMeasurement appends to and that has no getter.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel.SpotTelemetry
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    /// <summary>
    /// Spot component measurement class
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://sentinel.example/saturn/common/sentinel/spottelemetry", Name = "SpotComponentMeasurement")]
    public class SpotComponentMeasurement
    {
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "ComponentCode", Order = 1)]
        public string ComponentCode { get; set; }

        [DataMember(IsRequired = false)]
        [JsonProperty(PropertyName = "MeasureDateTime", Order = 2)]
        public string MeasureDateTime { get; set; }

        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "Measurements", Order = 3)]
        private List<SpotMeasurement> measurements;
        
        /// <summary>
        /// Takes the date first and the code second, the reverse of the field order; both are
        /// stored as given.
        /// </summary>
        public SpotComponentMeasurement(string date, string code)
        {
            this.ComponentCode = code;
            this.MeasureDateTime = date;
            this.measurements = new List<SpotMeasurement>();
        }

        /// <summary>
        /// Leaves MeasureDateTime null, so the logger's JSON output omits it.
        /// </summary>
        public SpotComponentMeasurement(string code)
        {
            this.ComponentCode = code;
            this.MeasureDateTime = null;
            this.measurements = new List<SpotMeasurement>();            
        }

        /// <summary>
        /// ModeReset clears first; the array is then appended with AddRange, which throws
        /// ArgumentNullException if a null array is passed explicitly.
        /// </summary>
        public void AddMeasurement(SetMode mode, params SpotMeasurement[] measurements)
        {
            if (mode == SetMode.ModeReset)
            {
                this.measurements.Clear();
            }

            this.measurements.AddRange(measurements);
        }
    }
}
