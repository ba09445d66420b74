/*
 * Declares the property keys of the scan tracker and the ways it can be stopped, for use in
 * messages between components. Each key except Unknown carries a Property attribute with a display
 * string and, for most keys, the type its value holds. Both enums are written by member name in
 * JSON and as named members in data contracts, so renaming a member changes what goes over the
 * wire.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.ScanTracker
{
    using System.Runtime.Serialization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using PropertyBag;
    [DataContract(Name = "ScanTrackerPropertyId", Namespace = "http://schemas.vendor.example/saturn/common/beamcontrol/scantracker")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ScanTrackerPropertyId
    {
        /// <summary>
        /// Unknown is the zero value, so an unset key reads as Unknown; it carries no Property
        /// attribute.
        /// </summary>
        [EnumMember]
        Unknown = 0,
        [EnumMember]
        [Property(DisplayString = "Acquiring", ValueType = typeof(bool))]
        Acquiring,
        /// <summary>
        /// This key declares no value type, unlike its neighbours.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Dump all registers")]
        DumpAllRegisters,
        [EnumMember]
        [Property(DisplayString = "Dump register writes", ValueType = typeof(bool))]
        DumpRegisterWrites,
        [EnumMember]
        [Property(DisplayString = "Height", ValueType = typeof(ushort))]
        Height,
        [EnumMember]
        [Property(DisplayString = "Increment in x axis", ValueType = typeof(ushort))]
        Increment_X,
        [EnumMember]
        [Property(DisplayString = "Increment in y axis", ValueType = typeof(ushort))]
        Increment_Y,
        [EnumMember]
        [Property(DisplayString = "Current pixel position", ValueType = typeof(uint))]
        PixelPosition,
        /// <summary>
        /// The typeof here refers to the type ScanTrackerMode, not to this member of the same name.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Scan tracker mode", ValueType = typeof(ScanTrackerMode))]
        ScanTrackerMode,
        [EnumMember]
        [Property(DisplayString = "Start position in x axis", ValueType = typeof(ushort))]
        Start_X,
        [EnumMember]
        [Property(DisplayString = "Start position in y axis", ValueType = typeof(ushort))]
        Start_Y,
        [EnumMember]
        [Property(DisplayString = "width", ValueType = typeof(ushort))]
        Width
    }

    /// <summary>
    /// Members after Unknown take the implicit values 1 and 2 in declaration order, so inserting a
    /// member renumbers those after it.
    /// </summary>
    [DataContract(Name = "ScanTrackerStopMode", Namespace = "http://schemas.vendor.example/saturn/common/beamcontrol/scantracker")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ScanTrackerStopMode
    {
        [EnumMember]
        Unknown = 0,
        [EnumMember]
        Immediate,
        [EnumMember]
        Synchronous
    };

}
