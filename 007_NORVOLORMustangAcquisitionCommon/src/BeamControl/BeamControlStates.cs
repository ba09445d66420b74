namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl
{
    using System;
    using System.Runtime.Serialization;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    /// <summary>
    /// Beam control states.
    /// </summary>
    [Flags]
    [DataContract(Name = "BeamControlStates", Namespace = Names.Namespace)]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum BeamControlStates
    {
        /// <summary>
        /// Nothing happening.
        /// </summary>
        [EnumMember]
        None = 0,

        /// <summary>
        /// Scanning.
        /// </summary>
        [EnumMember]
        Scanning = 1,

        /// <summary>
        /// Stopping.
        /// </summary>
        [EnumMember]
        Stopping = 2,

        /// <summary>
        /// Pausing.
        /// </summary>
        [EnumMember]
        Pausing = 4,

        /// <summary>
        /// Paused.
        /// </summary>
        [EnumMember]
        Paused = 8,

        /// <summary>
        /// Resuming.
        /// </summary>
        [EnumMember]
        Resuming = 16,
    }
}
