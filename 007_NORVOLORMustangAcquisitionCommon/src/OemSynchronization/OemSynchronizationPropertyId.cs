/*
 * Identifies the properties of OEM synchronization. The Property attributes give each id a display
 * string and the type its value must have, which ties the ids to the OemSynchronizationMode enum
 * and the OemSynchronizationStates flags.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.OemSynchronization
{
    using System;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;

    /// <summary>
    /// Pamt Duzhvx Zydmxvpacew
    /// </summary>
    [DataContract(Namespace = "http://vendor.example/saturn/common/oemsynchronization", Name = "OemSynchronizationPropertyId")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum OemSynchronizationPropertyId
    {
        /// <summary>
        /// Unknown has no Property attribute, so it has no display string or value type.
        /// </summary>
        [EnumMember]
        Unknown = 0,

        [EnumMember]
        [Property(DisplayString = "Dump state changes", ValueType = typeof(bool))]
        DumpStateChanges,

        [EnumMember]
        [Property(DisplayString = "Oem synchronization mode", ValueType = typeof(OemSynchronizationMode))]
        OemSynchronizationMode,

        /// <summary>
        /// The value type is a flags enum, so one value can combine Scanning and Stopping.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Oem synchronization state", ValueType = typeof(OemSynchronizationStates))]
        OemSynchronizationState,

        [EnumMember]
        [Property(DisplayString = "Pixels per frame", ValueType = typeof(uint))]
        PixelsPerFrame
    }
}
