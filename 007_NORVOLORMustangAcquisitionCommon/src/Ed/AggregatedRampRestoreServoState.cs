using System.Runtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed
{
	/// <summary>
	/// Enumerates the possible ramp restore server states mapped from the lower level states
	/// </summary>
	[DataContract(Name = "AggregatedRampRestoreServoState", Namespace = "http://datacontracts.example/saturn/common/ed")]
	[JsonConverter(typeof(StringEnumConverter))]
	public enum AggregatedRampRestoreServoState
	{
		[EnumMember]
		Unknown,
		[EnumMember]
		Aborted,
		[EnumMember]
		Completed,
		[EnumMember]
		Error,
		[EnumMember]
		Idle,
		[EnumMember]
		InProgress,
		[EnumMember]
		Pending,
	}
}
