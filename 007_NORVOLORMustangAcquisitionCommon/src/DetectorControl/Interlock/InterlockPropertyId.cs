/*
 * Lists the property keys of the interlock. These are two continuity and two sense keys typed by
 * InterlockSenseConfiguration, two drives and a relay drive typed by InterlockDriveConfiguration,
 * and the interlock state and type.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl.Interlock
{
    using System.Runtime.Serialization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using PropertyBag;

    [DataContract(Name = "InterlockPropertyId", Namespace = "http://schemas.vendor.example/saturn/common/detectorcontrol/interlock")]
    [JsonConverter(typeof (StringEnumConverter))]
    public enum InterlockPropertyId
	{
        [EnumMember]
        Unknown = 0,
		/// <summary>
		/// The _1 and _2 suffixes number two keys of the same kind, and each pair shares one value
		/// type.
		/// </summary>
		[EnumMember]
		[Property(DisplayString = "Continuity 1", ValueType = typeof(InterlockSenseConfiguration))]
		Continuity_1,
		[EnumMember]
		[Property(DisplayString = "Continuity 2", ValueType = typeof(InterlockSenseConfiguration))]
		Continuity_2,
		[EnumMember]
		[Property(DisplayString = "Interlock drive 1", ValueType = typeof(InterlockDriveConfiguration))]
		Drive_1,
		[EnumMember]
		[Property(DisplayString = "Interlock drive 2", ValueType = typeof(InterlockDriveConfiguration))]
		Drive_2,
		/// <summary>
		/// InterlockState and InterlockType as value types are types named like these keys, not the
		/// keys themselves.
		/// </summary>
		[EnumMember]
		[Property(DisplayString = "Interlock state", ValueType = typeof(InterlockState))]
		InterlockState,
		[EnumMember]
		[Property(DisplayString = "Interlock type", ValueType = typeof(InterlockType))]
		InterlockType,
		[EnumMember]
		[Property(DisplayString = "Relay drive", ValueType = typeof(InterlockDriveConfiguration))]
		RelayDrive,
		[EnumMember]
		[Property(DisplayString = "Interlock sense 1", ValueType = typeof(InterlockSenseConfiguration))]
		Sense_1,
		[EnumMember]
		[Property(DisplayString = "Interlock sense 2", ValueType = typeof(InterlockSenseConfiguration))]
        Sense_2
    }
}
