namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.ScanTracker
{
    using System.Runtime.Serialization;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    /// <summary>
    /// Represents scan tracker modes.
    /// </summary>
    [DataContract(Name = "ScanTrackerMode", Namespace = Names.Namespace)]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ScanTrackerMode
    {
        /// <summary>
        /// Unknown.
        /// </summary>
        [EnumMember]
        Unknown,

        /// <summary>
        /// Use the phycical hardware to track the scan.
        /// </summary>
        [EnumMember]
        Normal,

        /// <summary>
        /// Simulate the scan tracker, tracking points or entire lines without the scan tracker synchronizer.
        /// </summary>
        [EnumMember]
        Simulated_Blind,

        /// <summary>
        /// Simulate the scan tracker with the scan tracker synchronizer.
        /// </summary>
        [EnumMember]
        Simulated_Synchronized,
    }
}
