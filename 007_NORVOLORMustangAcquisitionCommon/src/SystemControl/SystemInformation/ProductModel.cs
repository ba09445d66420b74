/*
 * Enumerates the product models reported as SystemInformationPropertyId.ProductModel, numbered
 * implicitly from zero with Unknown first; models appended at the end keep the existing numbers.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.SystemInformation
{
	[DataContract(Namespace = "http://schemas.vendor.example/saturn/common/systemcontrol/systeminformation", Name = "ProductModel")]
    [JsonConverter(typeof(StringEnumConverter))]
	public enum ProductModel
	{	
        [EnumMember]
		Unknown,
		[EnumMember]
		E1,
		[EnumMember]
		E1_X4,
		[EnumMember]
		E1_ZC702,
		[EnumMember]
		X1,
		[EnumMember]
		X4,
		[EnumMember]
		X4_ZC702,
        [EnumMember]
		P1_ZC702
	};
}
