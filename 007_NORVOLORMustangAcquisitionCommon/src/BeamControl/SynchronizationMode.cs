namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl
{
    using System.Runtime.Serialization;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;

    /// <summary>
    /// Synchronization modes.
    /// </summary>
    [DataContract(Name = "SynchronizationMode", Namespace = Names.Namespace)]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum SynchronizationMode
    {
        /// <summary>
        /// Unknown scan mode.
        /// </summary>
        [EnumMember]
        [CapabilityIgnoreEnum]
        Unknown = 0,

        /// <summary>
        /// Master blind scan mode.
        /// </summary>
        [EnumMember]
        MasterBlind,

        /// <summary>
        /// Master synchronization scan mode.
        /// </summary>
        [EnumMember]
        MasterSync,

        /// <summary>
        /// No suynchronization scan mode.
        /// </summary>
        [EnumMember]
        None
    }
}
