/*
 * Keys host registration data for a property bag; its one real entry, HostDetails, is typed by the
 * HostDetails type that shares its name.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl
{
	[DataContract(Namespace = "http://schemas.vendor.example/systemcontrol", Name = "HostRegistrationPropertyId")]
    [JsonConverter(typeof(StringEnumConverter))]
	public enum HostRegistrationPropertyId
	{	
        [EnumMember]
		Unknown,
		[EnumMember][Property(DisplayString = "Host details", ValueType = typeof(HostDetails))]
		HostDetails
	};
}
