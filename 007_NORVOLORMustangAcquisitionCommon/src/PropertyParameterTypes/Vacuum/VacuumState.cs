/*
 * Enumerates the vacuum condition as Unknown, AtAir or AtVacuum; both the data contract and
 * Json.NET write each value by its member name.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Vacuum
{
	[DataContract(Namespace = "http://schemas.vendor.example/saturn/common/vacuum", Name = "VacuumState")]
    [JsonConverter(typeof(StringEnumConverter))]
	public enum VacuumState
	{	
        [EnumMember]
		Unknown,
        [EnumMember]
		AtAir,
        [EnumMember]
		AtVacuum
	};
}
