/*
 * Selects Pattern1 or Pattern2, with Unknown as zero; Json.NET and the data contract write the
 * member name.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.Io
{
	[DataContract(Namespace = "http://schemas.vendor.example/saturn/common/systemcontrol/io", Name = "Pattern")]
    [JsonConverter(typeof(StringEnumConverter))]
	public enum Pattern
	{	
        [EnumMember]
		Unknown,
        [EnumMember]
		Pattern1,
        [EnumMember]
		Pattern2,
	};
}
