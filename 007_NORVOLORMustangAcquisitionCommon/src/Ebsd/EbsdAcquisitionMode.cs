namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ebsd
{
    using System.Runtime.Serialization;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    using Capabilities;

    /// <summary>State of the debug EBSD acquisition state machine.</summary>
    [DataContract( Namespace = @"http://norvolor.dorlezo.instruments.com/saturn/common/ebsd" )]
    [JsonConverter( typeof( StringEnumConverter ) )]
    public enum EbsdAcquisitionMode
    {
        /// <summary>Unknown is never used.</summary>
        /// Lets us catch default non-initialised variables.
        [EnumMember]
        [CapabilityIgnoreEnum]
        Unknown=0,

        /// <summary>
        /// Explicit values keep the wire numbers fixed. Only Unknown carries CapabilityIgnoreEnum,
        /// so Mapping, Mapping_ScanTracker and SingleFrame stay visible to capability handling.
        /// </summary>
        [EnumMember]
        Mapping = 1,

        /// <summary>
        /// For the Athena variant
        /// </summary>
        [EnumMember]
        Mapping_ScanTracker = 2,

        /// <summary>Single frame only mode.</summary>
        [EnumMember]
        SingleFrame=3
    }
}
