using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.Ed
{
	/// <summary>
	/// EM-CPU AQ mode:
	/// </summary>
	[DataContract(Name = "AcquisitionMode", Namespace = "http://vendor.example/saturn/common/ed")]
	[JsonConverter(typeof(StringEnumConverter))]
    public enum AcquisitionMode
    {
		/// <summary>
		/// CapabilityIgnoreEnum keeps Unknown out of the reported capabilities, while it stays
		/// serializable as the default zero value.
		/// </summary>
		[EnumMember]
        [CapabilityIgnoreEnum]
		Unknown = 0,

		/// <summary>
		/// 1 - Point mode (No Imaging; No mapping)
		/// </summary>
		[EnumMember]
		Point = 1,

		/// <summary>
		/// 2 - Normal Mapping
		/// This supports GDE as well as SEM imaging
		/// </summary>
		[EnumMember]
		Mapping_Normal = 2,

		/// <summary>
		/// 3 - Fast Mapping
		/// Moves as fast as it can, so include post-settings
		/// </summary>
		[EnumMember]
		Mapping_Fast = 3,

		/// <summary>
		/// 4 - ADC Sampling Mode
		/// </summary>
		[EnumMember]
		AdcSampling = 4,
	}

	/// <summary>
	/// Ed component Acquisition State
	/// </summary>
    [DataContract(Name = "AcquisitionState", Namespace = "http://vendor.example/saturn/common/ed")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum AcquisitionState
	{
		/// <summary>
		/// Unknown: error?
		/// </summary>
		[EnumMember]
		Unknown = 0,

		/// <summary>
		/// Zero is taken by Unknown, so a state read before anything is set shows as Unknown rather
		/// than Idle.
		/// </summary>
		[EnumMember]
		Idle = 1,

		[EnumMember]
		Acquiring = 2,

		[EnumMember]
		Paused = 3, 
	}

	/// <summary>
	/// ED Energy Range
	/// In Point Mode, there are 4 different operational widths. Enumerate them
	/// </summary>
    [DataContract(Name = "EnergyRange", Namespace = "http://vendor.example/saturn/common/ed")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum EnergyRange
	{
		/// <summary>
		/// Not defined
		/// </summary>
		[EnumMember]
		[CapabilityIgnoreEnum]
		Unknown = 0,

		/// <summary>
		/// Range 0: 5kev
		/// </summary>
		[EnumMember]
		Range_5keV = 1,

		/// <summary>
		/// Range 1: 10kev
		/// </summary>
		[EnumMember]
		Range_10keV = 2,

		/// <summary>
		/// Range 2: 20kev
		/// </summary>
		[EnumMember]
		Range_20keV = 3,

		/// <summary>
		/// Range 3: 40kev
		/// </summary>
		[EnumMember]
		Range_40keV = 4,

		/// <summary>
		/// Range 4: 80kev
		/// </summary>
		[EnumMember]
		Range_80keV = 5,
	}

	/// <summary>
	/// Enum representing which port the AQ sys should use for point mode or ADC sampling
	/// </summary>
	[DataContract(Name = "InputSource", Namespace = "http://vendor.example/saturn/common/ed")]
	[JsonConverter(typeof(StringEnumConverter))]
	public enum InputSource
	{
		/// <summary>
		/// Zero is Unknown, so no port is chosen until a caller sets Cascade or External.
		/// </summary>
		[EnumMember]
		Unknown = 0,

		[EnumMember]
		Cascade = 1,

		[EnumMember]
		External = 2,
	}

	/// <summary>
	/// Livetime rejection mode
	/// </summary>
	[DataContract(Name = "LivetimeMode", Namespace = "http://vendor.example/saturn/common/ed")]
	[JsonConverter(typeof(StringEnumConverter))]
	public enum LivetimeMode
	{
		[EnumMember]
		Unknown = 0,

		[EnumMember]
		RejectFlop = 1,

		[EnumMember]
		RejectEvent = 2,
	}

	/// <summary>
	/// Additional data written to the output stream
	/// </summary>
	[DataContract(Name = "OutputStreamOptions", Namespace = "http://vendor.example/saturn/common/ed")]
	[JsonConverter(typeof(StringEnumConverter))]
	[Flags]
	public enum OutputStreamOptions
	{
		/// <summary>
		/// This is a Flags enum, so values combine bitwise and None is the empty set.
		/// </summary>
		[EnumMember]
		None = 0,

		[EnumMember]
		LivetimeAtEndOfEachPixel = 1,

		[EnumMember]
		RealtimeAtEndOfEachPixel = 2,

		[EnumMember]
		TimingDataAtRegularIntervals = 4,

		/// <summary>
		/// All is 1 | 2 | 4 = 7; a new flag must take the next power of two, 8, and All must then
		/// become 15.
		/// </summary>
		[EnumMember]
		All = 7,
	}

	/// <summary>
	/// Selects whether the preset acquisition time counts livetime or realtime.
	/// </summary>
	[DataContract(Name = "PresetTimeMode", Namespace = "http://vendor.example/saturn/common/ed")]
	[JsonConverter(typeof(StringEnumConverter))]
	public enum PresetTimeMode
    {
		/// <summary>
		/// Unknown: error?
		/// </summary>
		[EnumMember]
		Unknown = 0,

		/// <summary>
		/// Preset time is in livetime units
		/// </summary>
		[EnumMember]
		Livetime = 1,

		/// <summary>
		/// Preset time is in realtime units
		/// </summary>
		[EnumMember]
		Realtime = 2,
	}

	/// <summary>
	/// Detector restore mode
	/// </summary>
	[DataContract(Name = "RestoreMode", Namespace = "http://vendor.example/saturn/common/ed")]
	[JsonConverter(typeof(StringEnumConverter))]
	public enum RestoreMode
	{
		/// <summary>
		/// Zero is Unknown so a default value never selects a restore mode.
		/// </summary>
		[EnumMember]
		Unknown = 0,

		[EnumMember]
		AngelPentaFETRestore = 1,

		[EnumMember]
		AngelUleRestore = 2,

		[EnumMember]
		Disabled = 3,

		[EnumMember]
		ExternalRestore = 4,

		[EnumMember]
		FixedWidthUleRestore = 5,

		[EnumMember]
		StandardPentaFETRestoreWithWidthServo = 6,
	}
}
