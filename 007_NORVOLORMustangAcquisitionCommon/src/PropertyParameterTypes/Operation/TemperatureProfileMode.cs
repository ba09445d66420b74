using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

using Capability = NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities.CapabilityIgnoreEnumAttribute;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Operation
{
	/// <summary>
	/// Temperature profile mode.
	/// </summary>
	[DataContract(Name = "TemperatureProfileMode", Namespace = "http://contracts.example/saturn/common/operation")]
	[JsonConverter(typeof(StringEnumConverter))]
	public enum TemperatureProfileMode
	{
		/// <summary>
		/// TemperatureProfile mode is unknown
		/// </summary>
		[Capability]
		[EnumMember]
		Unknown = 0,

		/// <summary>
		/// Temperature profile is configured for high vacuum use cases.
		/// </summary>
		[EnumMember]
		HighVacuum,

		/// <summary>
		/// Temperature profile is configured variable pressure use cases.
		/// </summary>
		[EnumMember]
		VariablePressure,
	}
}
