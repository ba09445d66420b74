namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl.Insertion
{
    using System.Runtime.Serialization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    [DataContract(Name = "InsertionPositionState", Namespace = "http://schemas.vendor.example/saturn/common/detectorcontrol/insertion")]
    [JsonConverter(typeof (StringEnumConverter))]
    public enum InsertionPositionState
	{
        /// <summary>
        /// Unknown is the default zero value. It is separate from Indeterminate, which means the
        /// last known state was neither In nor Out.
        /// </summary>
        [EnumMember]
        Unknown = 0,
        // Autoretracting - state is unknown but insertion in process of retraction by the autoretraction mechanism (May not be implemented in all systems)
        [EnumMember]
        Autoretracted,
        // Fault - because of limitswitch detection
        [EnumMember]
        Fault,
        /// <summary>
        /// In and Out are the two end positions. Intermediate lies between them.
        /// </summary>
        [EnumMember]
        In,
        // Last known state not IN or OUT
        [EnumMember]
        Indeterminate,
        /// <summary>
        /// Intermediate is separate from Indeterminate.
        /// </summary>
        [EnumMember]
        Intermediate,
        [EnumMember]
        Out,
        /// <summary>
        /// This state matches the SoftStopPosition property, which gives the soft stop in mm.
        /// </summary>
        [EnumMember]
        SoftStopPosition
    }
}
