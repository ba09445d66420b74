namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.Shapes
{
    using System.Runtime.Serialization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

	/// <summary>
	/// This Direction belongs to Rectangle's ScanDirection property.
	/// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum Direction
	{
        /// <summary>
        /// Has no DataContract, unlike most enums in this library, so only the JSON converter fixes
        /// its wire form.
        /// </summary>
        [EnumMember]
		Unknown = 0,
		[EnumMember]
		Same,                   // Same movement for all lines
		[EnumMember]
		Alternating            // Snake movement
	}
}
