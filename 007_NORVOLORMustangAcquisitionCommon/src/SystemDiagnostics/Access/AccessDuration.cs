/*
 * Access-grant lengths whose values match the day count in each name, except Indefinite, which is
 * Int32.MaxValue; Display attributes supply the shown text.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemDiagnostics.Access
{
	[DataContract(Name = "AccessDuration", Namespace = "http://contracts.example/saturn/common/systemdiagnnostics/access")]
	[JsonConverter(typeof(StringEnumConverter))]
	public enum AccessDuration
	{
		[EnumMember, IgnoreDataMember]
		Unknown = 0x000,

		/// <summary>
		/// Values are not contiguous, so casting an int such as 4 gives an unnamed value that
		/// matches no member.
		/// </summary>
		[EnumMember, Display(Name = "One day")] OneDay = 1,
		[EnumMember, Display(Name = "Two days")] TwoDays = 2,
		[EnumMember, Display(Name = "Three days")] ThreeDays = 3,
		[EnumMember, Display(Name = "Five days")] FiveDays = 5,
		[EnumMember, Display(Name = "One week")] OneWeek = 7,
		[EnumMember, Display(Name = "Two weeks")] TwoWeeks = 14,
		[EnumMember, Display(Name = "Three weeks")] ThreeWeeks = 21,
		[EnumMember, Display(Name = "Indefinite")] Indefinite = Int32.MaxValue
	}
}
