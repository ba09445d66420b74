/*
 * Names the outline of a rectangle scan shape, read through IRectangleScanShape.PolygonType; JSON
 * writes the member name.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.Shapes
{
    using System.Runtime.Serialization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    /// <summary>
    /// This belongs to Rectangle.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum PolygonType
	{
        /// <summary>
        /// Zero member, so a default value is this one.
        /// </summary>
        [EnumMember]
        Unkown = 0,
		[EnumMember]
		Rectangle,
		[EnumMember]
		Square,
		[EnumMember]
		Hexagon
	}
}
