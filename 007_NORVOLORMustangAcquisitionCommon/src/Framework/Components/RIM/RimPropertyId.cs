using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.RIM
{
	/// <summary>
	/// RIM Property IDs
	/// </summary>
    [DataContract(Name = "RimPropertyId", Namespace = "http://vendor.example/saturn/common/components/rim")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum RimPropertyId
	{
		/// <summary>
		/// Unknown (error) Property
		/// </summary>
		[EnumMember]
		Unknown = 0,

		/// <summary>
		/// Number of acquirers
		/// </summary>
		[EnumMember]
		[Property(DisplayString = "Acquirer count", ValueType = typeof(uint))]
		AcquirerCount = 1,

		/// <summary>
		/// Framework v2 Diagnostic Debug
		/// </summary>
		[EnumMember]
		[Property(DisplayString = "Debug FLA", ValueType = typeof(bool))]
		Debug_FLA = 2,

		/// <summary>
		/// Property to enable Framework v2 diagnostics in the IRQ ISR
		/// </summary>
		[EnumMember]
		[Property(DisplayString = "Debug IRQ", ValueType = typeof(bool))]
		Debug_IRQ = 3,

		/// <summary>
		/// Framework v2 Diagnostic Debug
		/// </summary>
		[EnumMember]
		[Property(DisplayString = "Debug MEN", ValueType = typeof(bool))]
		Debug_MEN = 4,

		/// <summary>
		/// Diagnostic display LED
		/// </summary>
		[EnumMember]
		[Property(DisplayString = "Diagnostic led", ValueType = typeof(bool))]
		DiagnosticLed = 5,

		/// <summary>
		/// Dump all RIM registers
		/// </summary>
		[EnumMember]
		[Property(DisplayString = "Dump all registers")]
		DumpAllRegisters = 6,

		/// <summary>
		/// Framework Version Number
		/// </summary>
		[EnumMember]
		[Property(DisplayString = "Framework version", ValueType = typeof(ComponentVersion))]
		FrameworkVersion = 7,

		/// <summary>
		/// Device number of functional movers.  This maps directly with firmware information.
		/// </summary>
		[EnumMember]
		[Property(DisplayString = "Mover count", ValueType = typeof(uint))]
		MoverCount = 8,

		/// <summary>
		/// Reads functional modules from PL
		/// </summary>
		[EnumMember]
		[Property(DisplayString = "Pl functional modules", ValueType = typeof(Collection<IComponentDescriptor>))]
		PlFunctionalModules = 9,

		/// <summary>
		/// PL Version Number
		/// </summary>
		[EnumMember]
		[Property(DisplayString = "Pl version", ValueType = typeof(ComponentVersion))]
		PlVersion = 10,
	}
}
