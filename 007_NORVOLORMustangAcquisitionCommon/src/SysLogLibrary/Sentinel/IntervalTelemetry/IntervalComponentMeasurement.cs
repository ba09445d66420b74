/*
 * Groups the interval measurements taken for one component code. The code is fixed through the
 * only constructor. Measurements are added through AddMeasurement, and the group is nested inside
 * IntervalTelemetryMessage.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel.IntervalTelemetry
{
    using System;
    using System.Collections.ObjectModel;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    /// <summary>
    /// Interval component measurement class
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://sentinel.example/saturn/common/sentinel/intervaltelemetry", Name = "IntervalComponentMeasurement")]
    public class IntervalComponentMeasurement
    {
        /// <summary>
        /// Lower-case property name, written to JSON as ComponentCode; the data contract keeps
        /// componentCode.
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "ComponentCode", Order = 1)]
        public string componentCode { get; set; }

        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "Measurements", Order = 2)]
        private Collection<IntervalMeasurement> measurements;

        /// <summary>
        /// Returns the live collection, so items added through it bypass AddMeasurement but are
        /// still serialized.
        /// </summary>
        public Collection<IntervalMeasurement> Measurements
        {
            get
            {
                return this.measurements;
            }
        }

        public IntervalComponentMeasurement(string code)
        {
            this.componentCode = code;
            this.measurements = new Collection<IntervalMeasurement>();
        }

        /// <summary>
        /// ModeReset clears first; otherwise the new measurements are appended in the order given,
        /// duplicates included.
        /// </summary>
        public void AddMeasurement(SetMode mode, params IntervalMeasurement[] measurements)
        {
            if (mode == SetMode.ModeReset)
            {
                this.measurements.Clear();
            }

            foreach (IntervalMeasurement meas in measurements)
            {
                this.measurements.Add(meas);
            }
        }
    }
}
