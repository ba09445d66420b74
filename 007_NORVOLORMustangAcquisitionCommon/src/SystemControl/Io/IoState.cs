/*
 * Two-state value, Active or Inactive, with Unknown as zero; most SystemControlPropertyId entries
 * use it as their value type.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.Io
{
	[DataContract(Namespace = "http://schemas.vendor.example/saturn/common/systemcontrol.io", Name = "IoState")]
    [JsonConverter(typeof(StringEnumConverter))]
	public enum IoState
	{	
        [EnumMember]
		Unknown,
        [EnumMember]
		Active,
        [EnumMember]
		Inactive,
	};
}
