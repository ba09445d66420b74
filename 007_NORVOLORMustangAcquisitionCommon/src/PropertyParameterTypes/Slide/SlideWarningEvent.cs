/*
 * Slide warning events as a 16-bit flags enum, written to JSON by member name and exposed to data
 * contracts under the contract name SlideActivity.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Slide
{
// ReSharper disable InconsistentNaming
	[DataContract(Name = "SlideActivity", Namespace = "http://contracts.example/saturn/common/slide")]
	[JsonConverter(typeof(StringEnumConverter))]
	[Flags]
	public enum SlideWarningEvent : ushort
	{
		/// <summary>
		/// EventUnknown is the zero value, so a default or unset field reads as EventUnknown rather
		/// than NoEvent.
		/// </summary>
		[EnumMember]
		EventUnknown			= 0,  // 0b0000_0000_0000_0000
		[EnumMember]
		NoEvent					= 1,  // 0b0000_0000_0000_0001
		[EnumMember]
		MotorStuck				= 2,  // 0b0000_0000_0000_0010
		[EnumMember]
		DriftIn					= 3,  // 0b0000_0000_0000_0011
		[EnumMember]
		DriftOut				= 4,  // 0b0000_0000_0000_0100
	}
// ReSharper restore InconsistentNaming
}
