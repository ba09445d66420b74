/*
 * Names the known proximity sensor positions; JSON writes the member name.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl
{
    using System.Runtime.Serialization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
	
	/// <summary>
	/// Defines all known proximity sensor locations
	/// </summary>
    [DataContract(Name = "SensorLocation", Namespace = "http://schemas.vendor.example/saturn/common/detectorcontrol")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum SensorLocation
	{
        /// <summary>
        /// Unknown is zero and the others take 1 to 7 in declaration order, so adding a member in
        /// between renumbers those after it.
        /// </summary>
        [EnumMember]
        Unknown = 0,
        [EnumMember]
		BottomCentre,
        [EnumMember]
        BottomLeft,
        [EnumMember]
        BottomRight,
        [EnumMember]
		Face,
        [EnumMember]
        TopCentre,
        [EnumMember]
        TopLeft,
        [EnumMember]
        TopRight
	}
}
