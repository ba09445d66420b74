/*
 * Names the two interlock steps, setup and teardown, with Unknown as the zero default; JSON writes
 * the member name.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl.Interlock
{
    using System.Runtime.Serialization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    [DataContract(Name = "InterlockType", Namespace = "http://schemas.vendor.example/saturn/common/detectorcontrol/interlock")]
    [JsonConverter(typeof (StringEnumConverter))]
    public enum InterlockSetupTearDown
	{
        [EnumMember]
        Unknown = 0,	
        [EnumMember]
		InterlockSetup,
        [EnumMember]
		InterlockTearDown
	}
}
