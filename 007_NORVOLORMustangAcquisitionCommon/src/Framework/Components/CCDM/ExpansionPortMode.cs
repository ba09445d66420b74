using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.CCDM
{
	/// <summary>
	/// Encoded modes of the expansion port useful for system control use cases
	/// </summary>
	[DataContract(Name = "ExpansionPortMode", Namespace = "http://contracts.example/saturn/common/ccdm")]
	[Flags]
	[JsonConverter(typeof(StringEnumConverter))]
	public enum ExpansionPortMode : Int32
	{
		/// <summary>
		/// None is zero, so a HasFlag(None) test is always true; compare with == to detect no mode
		/// set.
		/// </summary>
		[EnumMember]
		None = 0,
		[EnumMember]
		LowMagInterlock = 0x01, // 0b0000_0001
		[EnumMember]
		ExternalInterlockExpIn3 = 0x02, // 0b0000_0010
		[EnumMember]
		PixelSyncExpOut4 = 0x04, // 0b0000_0100
		/// <summary>
		/// Each mode owns one bit, so modes combine, e.g. LowMagInterlock | BseTest serializes as
		/// "LowMagInterlock, BseTest".
		/// </summary>
		[EnumMember]
		BseTest = 0x08, // 0b0000_1000
	}
}
