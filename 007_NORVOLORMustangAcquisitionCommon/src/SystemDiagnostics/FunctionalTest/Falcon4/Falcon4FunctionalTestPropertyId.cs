namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemDiagnostics.FunctionalTest.Falcon4
{
    using PropertyBag;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    /// <summary>
    /// Property ids for the Falcon4 functional tests service.
    /// </summary>
    [DataContract(Name = "Falcon4FunctionalTestPropertyId", Namespace = "http://vendor.example/saturn/common/functionaltest")]
	[JsonConverter(typeof(StringEnumConverter))]
	public enum Falcon4FunctionalTestPropertyId
    {
        /// <summary>
        /// Unknown
        /// </summary>
        [EnumMember]
        Unknown,

        /// <summary>
        /// Indicates whether the handset is connected.
        /// </summary>
        [Property(DisplayString = "Handset Connected", ValueType = typeof(bool))]
        [EnumMember]
        HandsetConnected,

        /// <summary>
        /// Indicates whether the Detector is connected.
        /// </summary>
        [Property(DisplayString = "Detector Connected", ValueType = typeof(bool))]
        [EnumMember]
        DetectorConnected,
    }
}
