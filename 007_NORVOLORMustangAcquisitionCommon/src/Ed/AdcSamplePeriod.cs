using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed
{
    /// <summary>
    /// For AdcSamplePeriod properties represent the period in nanoseconds of each signal sample.
    /// </summary>
    [DataContract(Namespace = "http://acquisition.example/saturn/common/ed")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum AdcSamplePeriod
    {
        /// <summary />
        [EnumMember]
        [CapabilityIgnoreEnum]
        Unknown,

        /// <summary>
        /// A single sample per data request.  The sample used is decided 
        /// by the Adc Sample Select Mode.
        /// </summary>
        [EnumMember]
        SingleSample,

        /// <summary>
        /// Adc samples the detector signal every 100 nanoseconds, legal for all 
        /// detector versions and hardware configuration.
        /// </summary>
        [EnumMember]
        Period_100ns,

        /// <summary>
        /// Adc samples the detector signal every microsecond.
        /// </summary>
        [EnumMember]
        Period_1us,

        /// <summary>
        /// Adc samples the detector signal every 10 microseconds.
        /// </summary>
        [EnumMember]
        Period_10us,

        /// <summary>
        /// Adc samples the detector signal every 100 microseconds.
        /// </summary>
        [EnumMember]
        Period_100us,

        /// <summary>
        /// Adc samples the detector signal every 1000 microseconds.
        /// </summary>
        [EnumMember]
        Period_1000us,
    }

    /// <summary>
    /// For AdcSampleSelectMode properties represent the way in which the analog
    /// to digital converter (ADC) sample is taken.
    /// </summary>
    [DataContract(Namespace = "http://acquisition.example/saturn/common/ed")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum AdcSampleSelectMode
    {
        /// <summary />
        [EnumMember]
        [CapabilityIgnoreEnum]
        Unknown,

        /// <summary>
        /// The ADC sample is taken when the system is not processing a detector
        /// event. (EVENT_RSP)  An X-ray or particle event would be
        /// interpreted by the system as an event.  A gate cross from the
        /// internal gate (AFGAIN) causes an event to be fetched from
        /// XMAP’s stack or a range change. Note: the ADC sample is only
        /// valid when the signal to be sampled is static.
        /// </summary>
        [EnumMember]
        DataTakenWhenNoEventOrRestores,

        /// <summary>
        /// The ADC sample is taken when the system receives a detector event,
        /// like an X-ray or particle event.
        /// </summary>
        [EnumMember]
        DataCenteredOnEvent,

        /// <summary>
        /// The ADC sample is taken when the system restores from an event.
        /// The restore event is caused either by AFGAIN being lower than the gate
        /// low level or very low count rate timeout of the system.
        /// </summary>
        [EnumMember]
        DataCenteredOnRestore,
    }

    /// <summary>
    /// Detector type.
    /// </summary>
    [DataContract(Namespace = "http://acquisition.example/saturn/common/ed")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum EdDetectorType
    {
        /// <summary />
        [EnumMember]
        Unknown,
        /// <summary>
        /// No detector attached.
        /// </summary>
        [EnumMember]
        None,
        /// <summary>
        /// Xact detector head.
        /// </summary>
        [EnumMember]
        XAct,
        /// <summary>
        /// Xmax detector head.
        /// </summary>
        [EnumMember]
        XMax,
        /// <summary>
        /// Angel Test detector head.
        /// </summary>
        [EnumMember]
        AngelTest,
        /// <summary>
        /// TM3000 detector.
        /// </summary>
        [EnumMember]
        TM3000,
        /// <summary>
        /// Athena detector head.
        /// </summary>
        [EnumMember]
        Athena,
        /// <summary>
        /// Cassandra detector head.
        /// </summary>
        [EnumMember]
        Cassandra,
    }
}
