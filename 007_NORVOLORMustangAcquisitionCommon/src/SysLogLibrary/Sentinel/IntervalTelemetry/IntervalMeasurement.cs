/*
 * Describes one measured quantity of a component over an interval: its key, an optional unit, how
 * many samples were taken and a list of Function results computed from them. Functions are
 * appended through AddFunction and exposed live through the Functions property.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel.IntervalTelemetry
{
    using System;
    using System.Collections.ObjectModel;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    /// <summary>
    /// Interval measurement class
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://sentinel.example/saturn/common/sentinel/intervaltelemetry", Name = "IntervalMeasurement")]
    public class IntervalMeasurement
    {
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "Key", Order = 1)]
        public string Key { get; set; }

        [DataMember(IsRequired = false)]
        [JsonProperty(PropertyName = "UnitOfMeasure", Order = 2)]
        public string UnitOfMeasure { get; set; }

        /// <summary>
        /// Int16, so the count tops out at 32767; a caller holding an int must cast, and casting
        /// 40000 in an unchecked context yields -25536.
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "SampleCount", Order = 3)]
        public Int16 SampleCount { get; set; }

        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "Functions", Order = 4)]
        private Collection<Function> functions;

        public Collection<Function> Functions
        {
            get
            {
                return this.functions;
            }
        }

        /// <summary>
        /// Only the list is created; Key and UnitOfMeasure stay null and SampleCount stays zero
        /// until set.
        /// </summary>
        public IntervalMeasurement()
        {
            this.functions = new Collection<Function>();
        }

        public IntervalMeasurement(string key, string unitOfMeasure, Int16 sampleCount)
        {
            this.Key = key;
            this.UnitOfMeasure = unitOfMeasure;
            this.SampleCount = sampleCount;
            this.functions = new Collection<Function>();
        }

        /// <summary>
        /// With ModeReset the existing functions are removed first; otherwise the given ones are
        /// appended, so adding the same Function twice keeps both entries.
        /// </summary>
        public void AddFunction(SetMode mode, params Function[] functionValues)
        {
            if(mode == SetMode.ModeReset)
            {
                this.functions.Clear();
            }

            foreach (Function function in functionValues)
            {
                this.functions.Add(function);
            }
        }
    }
}
