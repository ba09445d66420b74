namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.DriftCorrection
{
    using System.Runtime.Serialization;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    /// <summary>
    /// The beam offset notification reason.
    /// </summary>
    [DataContract(Namespace = Names.Namespace)]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum BeamOffsetNotificationReason
    {
        /// <summary>
        /// Unknown, used for enum serialization by defintion.
        /// </summary>
        [EnumMember]
        Unknown = 0,

        /// <summary>
        /// A manual offset has been provided.
        /// </summary>
        [EnumMember]
        Configured,

        /// <summary>
        /// During a predicted drift stage segment.
        /// </summary>
        [EnumMember]
        Predicted,

        /// <summary>
        /// Drift has been used to vary the X and Y beam offsets during a tracking phase.
        /// </summary>
        [EnumMember]
        UsedDuringTrackingScan,
    }
}
