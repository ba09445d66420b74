/*
 * Interlock enums for system and detector control: sense and drive configurations, interlock types
 * tagged through Capability attributes, allowed-motion state flags, restriction reasons, and
 * property identifiers that tie each setting to its value type. InterlockDriveConfiguration reuses
 * InterlockSenseConfiguration's numbers, so a drive value and its matching sense value hold
 * identical bits. Each enum is written to JSON by name through StringEnumConverter and carries a
 * DataContract name and namespace for contract serialization. InterlockPropertyId's PropertyBag
 * attributes give each property a display string and the type of value it holds.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Reflection.Emit;
using System.Runtime.Serialization;
using static NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.SystemInformation.ProductModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
using Capability = NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities.CapabilitySpecificProductModelsAttribute;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.Interlock
{
	/// <summary>
	/// Each drive value is numerically equal to a sense value (Out to Stop, In to Retract, Moving
	/// to RetractIfMoving), e.g. IfDetectorOutDriveActive is (1 &lt;&lt; 4) | 1 = 0x11, the same as
	/// StopIfActive, so casting between the two enums keeps the pairing.
	/// </summary>
	[DataContract(Name = "InterlockDriveConfiguration", Namespace = "http://contracts.example/saturn/common/detectorcontrol/interlock")]
	[JsonConverter(typeof(StringEnumConverter))]
	public enum InterlockDriveConfiguration
	{
		[EnumMember]
		None = 0x00000000,

		[EnumMember]
		IfDetectorOutDriveActive = (int)InterlockSenseConfiguration.StopIfActive,

		[EnumMember]
		IfDetectorOutDriveInactive = (int)InterlockSenseConfiguration.StopIfInactive,

		[EnumMember]
		IfDetectorInDriveActive = (int)InterlockSenseConfiguration.RetractIfActive,

		[EnumMember]
		IfDetectorInDriveInactive = (int)InterlockSenseConfiguration.RetractIfInactive,

		/// <summary>
		/// Traced through the sense enum, this member is (1 &lt;&lt; 20) | (1 &lt;&lt; 16) =
		/// 0x110000 and its inactive partner below is 0x10000.
		/// </summary>
		[EnumMember]
		IfDetectorMovingDriveActive = (int)InterlockSenseConfiguration.RetractIfMovingAndActive,

		[EnumMember]
		IfDetectorMovingDriveInactive = (int)InterlockSenseConfiguration.RetractIfMovingAndInactive,
	}

	/// <summary>
	/// Unknown is zero and tagged CapabilityIgnoreEnum; the other members take 1, 2 and 3 by
	/// position, so inserting a member renumbers those after it.
	/// </summary>
	[DataContract(Name = "InterlockInclusionMode", Namespace = "http://contracts.example/saturn/common/systemcontrol/interlock")]
	[JsonConverter(typeof(StringEnumConverter))]
	public enum InterlockInclusionMode
	{
		[CapabilityIgnoreEnum]
		[EnumMember]
		Unknown = 0x00,

		[EnumMember]
		Exclude,

		[EnumMember]
		Include,

		[EnumMember]
		MutuallyExclusive,
	}

	/// <summary>
	/// Unknown is the zero default and tagged CapabilityIgnoreEnum; AcquireServer, Core and
	/// Firmware are 1, 2 and 3 by position.
	/// </summary>
	[DataContract(Name = "InterlockOrigin", Namespace = "http://contracts.example/saturn/common/systemcontrol/interlock")]
	[JsonConverter(typeof(StringEnumConverter))]
	public enum InterlockOrigin
	{
		[CapabilityIgnoreEnum]
		[EnumMember]
		Unknown = 0x00,

		[EnumMember]
		AcquireServer,

		[EnumMember]
		Core,

		[EnumMember]
		Firmware,
	}

	/// <summary>
	/// Explicit values 1 to 11 identify interlock properties; the PropertyBag attributes pair each
	/// with a display string and value type, so Continuity and Sense entries hold an
	/// InterlockSenseConfiguration while Drive and RelayDrive entries hold an
	/// InterlockDriveConfiguration.
	/// </summary>
	[DataContract(Name = "InterlockPropertyId", Namespace = "http://contracts.example/systemcontrol/interlock")]
	[JsonConverter(typeof(StringEnumConverter))]
	public enum InterlockPropertyId
	{
		[EnumMember]
		Unknown = 0,

		[EnumMember]
		[PropertyBag.Property(DisplayString = "Continuity 1",
			ValueType = typeof(InterlockSenseConfiguration)
		)]
		Continuity_1 = 1,

		[EnumMember]
		[PropertyBag.Property(DisplayString = "Continuity 2",
			ValueType = typeof(InterlockSenseConfiguration)
		)]
		Continuity_2 = 2,

		[EnumMember]
		[PropertyBag.Property(DisplayString = "Interlock drive 1",
			ValueType = typeof(InterlockDriveConfiguration)
		)]
		Drive_1 = 3,

		[EnumMember]
		[PropertyBag.Property(DisplayString = "Interlock drive 2",
			ValueType = typeof(InterlockDriveConfiguration)
		)]
		Drive_2 = 4,

		/// <summary>
		/// InterlocksAvailable holds a modifiable Collection of InterlockType, whereas
		/// InterlockStateRestrictions below holds a ReadOnlyCollection.
		/// </summary>
		[EnumMember]
		[PropertyBag.Property(DisplayString = "Interlocks available",
			ValueType = typeof(Collection<InterlockType>)
		)]
		InterlocksAvailable = 5,

		[EnumMember]
		[PropertyBag.Property(DisplayString = "Interlock state restrictions",
			ValueType = typeof(ReadOnlyCollection<InterlockStateRestrictionInfo>)
		)]
		InterlockStateRestrictions = 6,

		[EnumMember]
		[PropertyBag.Property(DisplayString = "Interlock state",
			ValueType = typeof(InterlockState)
		)]
		InterlockState = 7,

		[EnumMember]
		[PropertyBag.Property(DisplayString = "Interlock type",
			ValueType = typeof(InterlockType)
		)]
		InterlockType = 8,

		[EnumMember]
		[PropertyBag.Property(DisplayString = "Relay drive",
			ValueType = typeof(InterlockDriveConfiguration)
		)]
		RelayDrive = 9,

		[EnumMember]
		[PropertyBag.Property(DisplayString = "Interlock sense 1",
			ValueType = typeof(InterlockSenseConfiguration)
		)]
		Sense_1 = 10,

		[EnumMember]
		[PropertyBag.Property(DisplayString = "Interlock sense 2",
			ValueType = typeof(InterlockSenseConfiguration)
		)]
		Sense_2 = 11,
	}

	/// <summary>
	/// Each reason is a distinct single bit from 1 &lt;&lt; 0 to 1 &lt;&lt; 15, so reasons combine
	/// with |; e.g. Baking | NotHomed is 0x1 | 0x1000 = 0x1001, which StringEnumConverter writes as
	/// "Baking, NotHomed", and Unknown (zero) means no reason is set.
	/// </summary>
	[DataContract(Name = "InterlockRestrictionReason", Namespace = "http://contracts.example/saturn/common/systemcontrol/interlock")]
	[JsonConverter(typeof(StringEnumConverter))]
	[Flags]
	public enum InterlockRestrictionReason
	{			
		[EnumMember]
		Unknown										= 0x00000000,

		[EnumMember]
		Baking										= 1 << 0, // 0b0000_0000_0000_0000_0000_0000_0000_0001

		[EnumMember]
		ChamberPressureInsufficient					= 1 << 1,

		[EnumMember]
		ChamberPressureInterlock					= 1 << 2,

		[EnumMember]
		DetectorPosition_Ed2						= 1 << 3,

		[EnumMember]
		DetectorPosition_Ed3						= 1 << 4,

		[EnumMember]
		DetectorPosition_Ed4						= 1 << 5,

		[EnumMember]
		DetectorPosition_Ed5						= 1 << 6,

		[EnumMember]
		EbsdHandsetRestricted						= 1 << 7,

		[EnumMember]
		EbsdHardwareInterlock						= 1 << 8,

		[EnumMember]
		MicroscopeHVTooHigh							= 1 << 9,

		[EnumMember]
		MicroscopeSoftwareInterlock					= 1 << 10,

		[EnumMember]
		MultiDetectorPositionInterlockType1			= 1 << 11,

		[EnumMember]
		NotHomed									= 1 << 12,

		[EnumMember]
		SystemConfigurationVerification             = 1 << 13, // 0b0000_0000_0000_0000_0010_0000_0000_0000

		[EnumMember]
		MicroscopeNotConnected						= 1 << 14, // 0b0000_0000_0000_0000_0100_0000_0000_0000

		[EnumMember]
		DetectorPosition_Ebsd						= 1 << 15, // 0b0000_0000_0000_0000_1000_0000_0000_0000
	}

	/// <summary>
	/// Not marked Flags, yet each setting sits in its own nibble: the relay-open values set 1
	/// &lt;&lt; 0, 1 &lt;&lt; 8 and 1 &lt;&lt; 16, and each relay-closed partner adds the bit four
	/// places up, so StopIfActive is 0x11, RetractIfActive 0x1100 and RetractIfMovingAndActive
	/// 0x110000; a test for an inactive bit is therefore also true for its active partner.
	/// </summary>
	[DataContract(Name = "InterlockSenseConfiguration", Namespace = "http://contracts.example/saturn/common/detectorcontrol/interlock")]
	[JsonConverter(typeof(StringEnumConverter))]
    public enum InterlockSenseConfiguration
    {
		[JsonProperty(PropertyName = "None")]
		[EnumMember]
	    None = 0x00000000,

		[JsonProperty(PropertyName = "Configured to inhibit movement if relay open")]
		[EnumMember]
		StopIfInactive = 1 << 0,

		[JsonProperty(PropertyName = "Configured to inhibit movement if relay closed")]
		[EnumMember]
		StopIfActive = (1 << 4) | StopIfInactive,

		[JsonProperty(PropertyName = "Configured to inhibit movement if relay open. Also, always retract the detector")]
		[EnumMember]
		RetractIfInactive = 1 << 8,

		[JsonProperty(PropertyName = "Configured to inhibit movement if relay closed. Also, always retract the detector")]
		[EnumMember]
		RetractIfActive = (1 << 12) | RetractIfInactive,

		[JsonProperty(PropertyName = "Configured to inhibit movement if relay open. Also, retract if moving")]
		[EnumMember]
		RetractIfMovingAndInactive = 1 << 16,

		[JsonProperty(PropertyName = "Configured to inhibit movement if relay closed. Also, retract if moving")]
		[EnumMember]
		RetractIfMovingAndActive = (1 << 20) | RetractIfMovingAndInactive,
    }

	/// <summary>
	/// Permissions combine by bit: AllowInsertion | AllowRetraction is 0x03, and AllowNone (zero)
	/// grants nothing.
	/// </summary>
	[DataContract(Name = "InterlockState", Namespace = "http://contracts.example/saturn/common/detectorcontrol/interlock")]
	[JsonConverter(typeof(StringEnumConverter))]
	[Flags]
	public enum InterlockState
	{
		[EnumMember]
		AllowNone = 0x00000000,

		[EnumMember]
		AllowInsertion = 1 << 0,

		[EnumMember]
		AllowRetraction = 1 << 1,

		[EnumMember]
		AllowTiltDown = 1 << 2,

		[EnumMember]
		AllowTiltUp = 1 << 3,

		[EnumMember]
		SetOperatingModeAutomatic = 1 << 4,
	}

	/// <summary>
	/// Values follow position, Unknown 0 through None 10; Capability tags Bake, ChamberPressure and
	/// MultiDetectorPositionInterlockType1 with X4 and the four Ebsd members with E1, while the
	/// remaining members carry no Capability attribute.
	/// </summary>
	[DataContract(Name = "InterlockType", Namespace = "http://contracts.example/saturn/common/systemcontrol/interlock")]
	[JsonConverter(typeof(StringEnumConverter))]
	public enum InterlockType
	{
		[CapabilityIgnoreEnum]
		[EnumMember]
		Unknown = 0x00,

		[Capability(new[] { X4 })]
		[EnumMember]
		Bake,

		[Capability(new[] { X4 })]
		[EnumMember]
		ChamberPressure,

		[Capability(new[] { E1 })]
		[EnumMember]
		Ebsd_HandsetRestrictionInterlock,

		[Capability(new[] { E1 })]
		[EnumMember]
		Ebsd_HardwareInterlock_Custom,

		/// <summary>
		/// The EnumMember values make both data contracts and StringEnumConverter write these two
		/// members as "A" and "B" rather than their member names.
		/// </summary>
		[Capability(new[] { E1 })]
		[EnumMember(Value = "A")]
		Ebsd_HardwareInterlock_TypeA,

		[Capability(new[] { E1 })]
		[EnumMember(Value = "B")]
		Ebsd_HardwareInterlock_TypeB,

		[EnumMember]
		MicroscopeConditionsInterlock,

		[Capability(new[] { X4 })]
		[EnumMember]
		MultiDetectorPositionInterlockType1,

		[EnumMember]
		MultiDetectorPositionInterlockTypeSoftware,

		/// <summary>
		/// None is 10, not zero, so a default-initialized InterlockType is Unknown rather than
		/// None.
		/// </summary>
		[EnumMember]
		None,
	}
}
