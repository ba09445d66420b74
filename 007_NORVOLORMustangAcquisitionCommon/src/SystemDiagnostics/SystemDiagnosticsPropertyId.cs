/*
 * Lists the identifiers of system-diagnostics properties, each tagged with a display string and
 * the type its value holds. Most members are test properties, and two of them,
 * TestNotifiableProperty and TestProperty1, come with an update-enable flag and an update-rate
 * TimeSpan. Because the data-contract attributes and the StringEnumConverter send member names,
 * the name is the wire identity and renaming a member breaks peers.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemDiagnostics
{
    /// <summary>
    /// The Namespace string is part of the data contract's identity, so it must match the string
    /// that peers use exactly.
    /// </summary>
    [DataContract(Name = "SystemDiagnosticsPropertyId", Namespace = "http://vendor.example/saturn/common/systemdiagnnostics")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum SystemDiagnosticsPropertyId
    {
        /// <summary>
        /// Unknown is the first member, so it has the value zero and is the default the enum takes
        /// when no value is set.
        /// </summary>
        [EnumMember]
        Unknown,
        [EnumMember]
        [Property(DisplayString = "Number of tests", ValueType = typeof(int))]
        NumberOfTests,
        [EnumMember]
        [Property(DisplayString = "ElectricalRevision", ValueType = typeof(int))]
        ElectricalRevision,
        [EnumMember]
        [Property(DisplayString = "System uptime", ValueType = typeof(System.TimeSpan))]
        SystemUptime,
        /// <summary>
        /// The member name has a lower-case c while its display string is "FTConnected", and the
        /// serialized form is the member name as written here.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "FTConnected", ValueType = typeof(bool))]
        FTconnected,
        [EnumMember]
        [Property(DisplayString = "Test notifiable property", ValueType = typeof(int))]
        TestNotifiableProperty,
        /// <summary>
        /// This bool and the TimeSpan that follows are paired with TestNotifiableProperty, in the
        /// same layout used for TestProperty1.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Test notifiable property update enable", ValueType = typeof(bool))]
        TestNotifiablePropertyUpdateEnable,
        [EnumMember]
        [Property(DisplayString = "Test notifiable property update rate", ValueType = typeof(System.TimeSpan))]
        TestNotifiablePropertyUpdateRate,
        [EnumMember]
        [Property(DisplayString = "Test property 1", ValueType = typeof(int))]
        TestProperty1,
        [EnumMember]
        [Property(DisplayString = "Test property 1 update enable", ValueType = typeof(bool))]
        TestProperty1UpdateEnable,
        [EnumMember]
        [Property(DisplayString = "Test property 1 update rate", ValueType = typeof(System.TimeSpan))]
        TestProperty1UpdateRate,
        /// <summary>
        /// TestProperty2 through TestProperty6 are plain int properties with no enable or rate
        /// companions.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Test property 2", ValueType = typeof(int))]
        TestProperty2,
        [EnumMember]
        [Property(DisplayString = "Test property 3", ValueType = typeof(int))]
        TestProperty3,
        [EnumMember]
        [Property(DisplayString = "Test property 4", ValueType = typeof(int))]
        TestProperty4,
        [EnumMember]
        [Property(DisplayString = "Test property 5", ValueType = typeof(int))]
        TestProperty5,
        [EnumMember]
        [Property(DisplayString = "Test property 6", ValueType = typeof(int))]
        TestProperty6,
        /// <summary>
        /// This is the only member whose value type is double.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Test property I2C read", ValueType = typeof(double))]
        TestProperty_I2CRead

    }
}
