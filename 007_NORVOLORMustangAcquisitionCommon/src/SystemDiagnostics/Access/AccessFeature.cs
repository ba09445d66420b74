/*
 * Access features as single-bit flags from 0x01 to 0x08, written to JSON by name, with a display
 * name for each tool set.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemDiagnostics.Access
{
	[DataContract(Name = "AccessFeature", Namespace = "http://contracts.example/saturn/common/systemdiagnnostics/access")]
	[JsonConverter(typeof(StringEnumConverter))]
	[Flags]
	public enum AccessFeature
	{
		/// <summary>
		/// Features are single bits so one grant can combine tools, e.g. ServiceEngineerTools |
		/// NORVOLORDeveloperAccess is 0x09.
		/// </summary>
		[EnumMember, IgnoreDataMember]
		Unknown = 0x000,

		/// <summary>
		/// The four bits 0x01, 0x02, 0x04 and 0x08 add up to 0x0F, the value holding every feature
		/// at once, while Unknown (zero) holds none.
		/// </summary>
		[EnumMember, Display(Name = "Service Engineer Tools")] ServiceEngineerTools = 0x01,
		[EnumMember, Display(Name = "NORVOLOR Operations Tools")] NORVOLOROperationsTools = 0x02,
		[EnumMember, Display(Name = "NORVOLOR Manufacturing Tools")] NORVOLORManufacturingTools = 0x04,
		[EnumMember, Display(Name = "NORVOLOR Developer Access")] NORVOLORDeveloperAccess = 0x08
	}
}
