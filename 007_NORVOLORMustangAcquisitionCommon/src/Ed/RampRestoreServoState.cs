using System.Runtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed
{
	[DataContract(Name = "RampRestoreServoState", Namespace = "http://datacontracts.example/saturn/common/ed")]
	[JsonConverter(typeof(StringEnumConverter))]
	public enum RampRestoreServoState
	{
		[EnumMember]
		Unknown,
		[EnumMember]
		Idle,
		[EnumMember]
		Aborted,
		[EnumMember]
		Aborting,
		[EnumMember]
		Completed,
		[EnumMember]
		Error,
		[EnumMember]
		ProcessRampMeasurement,
		[EnumMember]
		StartRampMeasurement,
		[EnumMember]
		StartServo,
		[EnumMember]
		WaitForDetectorCold,
		[EnumMember]
		WaitForRampMeasurementComplete,
		[EnumMember]
		WaitUntilNextMeasurementDue
	}
}
