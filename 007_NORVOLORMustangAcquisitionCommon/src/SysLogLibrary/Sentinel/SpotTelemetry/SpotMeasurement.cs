/*
 * One key–value reading of a component at a point in time, with an optional unit. The value is
 * kept as a string, so the caller must format numbers.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel.SpotTelemetry
{
    using System;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    /// <summary>
    /// Spot measurement class
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://sentinel.example/saturn/common/sentinel/spottelemetry", Name = "SpotMeasurement")]
    public class SpotMeasurement
    {
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "Key", Order = 1)]
        public string Key { get; set; }

        [DataMember(IsRequired = false)]
        [JsonProperty(PropertyName = "UnitOfMeasure", Order = 2)]
        public string UnitOfMeasure { get; set; }

        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "Value", Order = 3)]
        public string Value { get; set; }

        public SpotMeasurement()
        {           
        }
        /// <summary>
        /// Stores the three strings unchanged; a null unit is omitted from the logger's JSON.
        /// </summary>
        public SpotMeasurement(string key, string unitOfMeasure, string value)
        {
            this.Key = key;
            this.UnitOfMeasure = unitOfMeasure;
            this.Value = value;
        }
    }
}
