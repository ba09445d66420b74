/*
 * Reports measurements aggregated over a time interval, grouped per component, plus a list of
 * component names reported as nominal. The constructor creates an empty Interval and both empty
 * collections. Callers fill the interval bounds, then add IntervalComponentMeasurement groups that
 * hold IntervalMeasurement entries and their Function results. Both collections can change through
 * the Add methods or directly through the live getters.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel.IntervalTelemetry
{
    using System;
    using System.Collections.ObjectModel;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    /// <summary>
    /// Interval telemetry message class
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://sentinel.example/saturn/common/sentinel/intervaltelemetry", Name = "IntervalTelemetryMessage")]
    public class IntervalTelemetryMessage : CommonFields
    {
        /// <summary>
        /// Initializes a new instance of the IntervalTelemetryMessage class.
        /// </summary>
        public IntervalTelemetryMessage()
        {
            this.MessageType = "IntervalTelemetryMessage";
            this.Interval = new Interval();
            this.componentMeasurements = new Collection<IntervalComponentMeasurement>();
            this.nominalComponentMeasurements = new Collection<string>();
        }

        public Collection<IntervalComponentMeasurement> ComponentMeasurements
        {
            get
            {
                return this.componentMeasurements;
            }
        }

        /// <summary>
        /// Plain strings; nothing checks them against the component codes in ComponentMeasurements.
        /// </summary>
        public Collection<string> NominalComponentMeasurements
        {
            get
            {
                return this.nominalComponentMeasurements;
            }
        }

        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "Interval", Order = 8)]
        public Interval Interval { get; set; }

        /// <summary>
        /// Serialized from the private field; the ComponentMeasurements getter returns this same
        /// object.
        /// </summary>
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "ComponentMeasurements", Order = 9)]
        private Collection<IntervalComponentMeasurement> componentMeasurements;

        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "NominalComponentMeasurements", Order = 10)]
        private Collection<string> nominalComponentMeasurements;

        /// <summary>
        /// ModeReset clears before appending and any other mode only appends; ModeReset with no
        /// arguments empties the collection.
        /// </summary>
        public void AddComponentMeasurement(SetMode mode, params IntervalComponentMeasurement[] measurements)
        {
            if (mode == SetMode.ModeReset)
            {
                this.componentMeasurements.Clear();
            }

            foreach (IntervalComponentMeasurement meas in measurements)
            {
                this.componentMeasurements.Add(meas);
            }
        }

        /// <summary>
        /// Same reset-then-append rule as AddComponentMeasurement, applied to the nominal list on
        /// its own, so resetting one list never touches the other.
        /// </summary>
        public void AddNominalComponentMeasurements(SetMode mode, params string[] nominalMeasurements)
        {
            if (mode == SetMode.ModeReset)
            {
                this.nominalComponentMeasurements.Clear();
            }

            foreach (string nominal in nominalMeasurements)
            {
                this.nominalComponentMeasurements.Add(nominal);
            }
        }
    }
}
