/*
 * Defines the identifiers for EBSD camera status readings: board and sensor voltages,
 * temperatures, ids, versions and flags. Each member except Unknown carries a Property attribute
 * that gives the CLR type of the reading, an optional .NET format string, optional units and a
 * display label. Code that handles a reading can look up this metadata on the member. DataContract
 * and EnumMember serialize members by name, and StringEnumConverter makes Json.NET write the
 * member name instead of its number. Renaming a member therefore changes both wire formats.
 */
using System.Runtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ebsd
{
	/// <summary>
	/// The Status camera property list. Also defines types and display format
	/// </summary>
	[DataContract(Name = "EbsdCameraStatusPropertyId", Namespace = "http://datacontracts.example/saturn/common/ebsd")]
	[JsonConverter(typeof(StringEnumConverter))]
	public enum EbsdCameraStatusPropertyId
	{
		/// <summary>
		/// Unknown is the first member, so its value is 0 and it is the enum's default value. It
		/// has no Property attribute, so it carries no type, format or label.
		/// </summary>
		[EnumMember]
		Unknown,

		/// <summary>
		/// The format string X16 writes the id as 16 uppercase hex digits with leading zeros. For
		/// example, 0xAB is shown as 00000000000000AB.
		/// </summary>
		[EnumMember]
		[Property(ValueType = typeof(ulong?), FormatString = "X16", DisplayString = "Camera board id")]
		CameraBoard_Id,
		/// <summary>
		/// Voltages use f3 with units V, so a reading of 1.0 is shown as 1.000. The type is
		/// nullable, so a reading can be absent.
		/// </summary>
		[EnumMember]
		[Property(ValueType = typeof(float?), FormatString = "f3", Units = "V", DisplayString = "Camera board MGTAVCC")]
		CameraBoard_MGTAVCC,
		[EnumMember]
		[Property(ValueType = typeof(float?), FormatString = "f3", Units = "V", DisplayString = "Camera board MGTVCCAUX")]
		CameraBoard_MGTVCCAUX,
		[EnumMember]
		[Property(ValueType = typeof(float?), FormatString = "f3", Units = "V", DisplayString = "Camera board +1V")]
		CameraBoard_P1V,
		[EnumMember]
		[Property(ValueType = typeof(float?), FormatString = "f3", Units = "V", DisplayString = "Camera board +1.2V CXP")]
		CameraBoard_P1V2_CXP,
		[EnumMember]
		[Property(ValueType = typeof(float?), FormatString = "f3", Units = "V", DisplayString = "Camera board +1.2V MGTAVTT")]
		CameraBoard_P1V2_MGTAVTT,
		[EnumMember]
		[Property(ValueType = typeof(float?), FormatString = "f3", Units = "V", DisplayString = "Camera board +1.5V")]
		CameraBoard_P1V5,
		[EnumMember]
		[Property(ValueType = typeof(float?), FormatString = "f3", Units = "V", DisplayString = "Camera board +1.8V")]
		CameraBoard_P1V8,
		[EnumMember]
		[Property(ValueType = typeof(float?), FormatString = "f3", Units = "V", DisplayString = "Camera board +2.5V")]
		CameraBoard_P2V5,
		[EnumMember]
		[Property(ValueType = typeof(float?), FormatString = "f3", Units = "V", DisplayString = "Camera board +3.3V")]
		CameraBoard_P3V3,
		[EnumMember]
		[Property(ValueType = typeof(float?), FormatString = "f3", Units = "V", DisplayString = "Camera board +5V")]
		CameraBoard_P5V,
		/// <summary>
		/// Temperatures use f1, so 45.27 is shown as 45.3.
		/// </summary>
		[EnumMember]
		[Property(ValueType = typeof(float?), FormatString = "f1", Units = "°C", DisplayString = "Camera board temperature (CXP PHY)")]
		CameraBoard_Temperature_CXPPhy,
		[EnumMember]
		[Property(ValueType = typeof(float?), FormatString = "f1", Units = "°C", DisplayString = "Camera board temperature (+5V regulator)")]
		CameraBoard_Temperature_P5VRegulator,
		/// <summary>
		/// Unlike most readings, this one is declared as a non-nullable uint with no format string.
		/// A value must be present and is shown in its default decimal form.
		/// </summary>
		[EnumMember]
		[Property(ValueType = typeof(uint), DisplayString = "Camera board version")]
		CameraBoard_Version,
		/// <summary>
		/// Version voltages use f5, with two more decimal places than the supply rails. For
		/// example, 0.123456 is shown as 0.12346.
		/// </summary>
		[EnumMember]
		[Property(ValueType = typeof(float?), FormatString = "f5", Units = "V", DisplayString = "Camera board version voltage")]
		CameraBoard_VersionVoltage,
		[EnumMember]
		[Property(ValueType = typeof(float?), FormatString = "f3", Units = "V", DisplayString = "Camera board VTTDDR")]
		CameraBoard_VTTDDR,
		[EnumMember]
		[Property(ValueType = typeof(float?), FormatString = "f3", Units = "V", DisplayString = "Camera board VTTREF")]
		CameraBoard_VTTRef,
		/// <summary>
		/// Listing both attributes in one bracket has the same effect as listing them on separate
		/// lines. The reading is a plain bool, so it cannot be null.
		/// </summary>
		[EnumMember, Property(ValueType = typeof(bool), DisplayString = "Camera ready")]
		CameraReady,
		[EnumMember]
		[Property(ValueType = typeof(float?), FormatString = "f1", Units = "°C", DisplayString = "FPGA temperature")]
		FPGA_Temperature,
		/// <summary>
		/// The FPGA version is held as a string, so no format string applies.
		/// </summary>
		[EnumMember]
		[Property(ValueType = typeof(string), DisplayString = "FPGA version")]
		FPGA_Version,
		[EnumMember]
		[Property(ValueType = typeof(ulong?), FormatString = "X16", DisplayString = "Sensor board id")]
		SensorBoard_Id,
		[EnumMember]
		[Property(ValueType = typeof(float?), FormatString = "f3", Units = "V", DisplayString = "Sensor board +1.8VA")]
		SensorBoard_P1V8_VA,
		[EnumMember]
		[Property(ValueType = typeof(float?), FormatString = "f3", Units = "V", DisplayString = "Sensor board +1.8VD")]
		SensorBoard_P1V8_VD,
		[EnumMember]
		[Property(ValueType = typeof(float?), FormatString = "f3", Units = "V", DisplayString = "Sensor board +3.3VA")]
		SensorBoard_P3V3_VA,
		[EnumMember]
		[Property(ValueType = typeof(float?), FormatString = "f3", Units = "V", DisplayString = "Sensor board +3.3VD")]
		SensorBoard_P3V3_VD,
		[EnumMember]
		[Property(ValueType = typeof(float?), FormatString = "f3", Units = "V", DisplayString = "Sensor board +3.8V")]
		SensorBoard_P3V8,
		[EnumMember]
		[Property(ValueType = typeof(float?), FormatString = "f1", Units = "°C", DisplayString = "Sensor board temperature (top)")]
		SensorBoard_Temperature_Top,
		[EnumMember]
		[Property(ValueType = typeof(float?), FormatString = "f1", Units = "°C", DisplayString = "Sensor board temperature (bottom)")]
		SensorBoard_Temperature_Bottom,
		[EnumMember]
		[Property(ValueType = typeof(float?), FormatString = "f5", Units = "V", DisplayString = "Sensor board version voltage")]
		SensorBoard_VersionVoltage,
		/// <summary>
		/// The format string X8 writes the value as 8 uppercase hex digits. For example, 0x1F is
		/// shown as 0000001F.
		/// </summary>
		[EnumMember]
		[Property(ValueType = typeof(uint?), FormatString = "X8", DisplayString = "Sensor id")]
		Sensor_Id,
		[EnumMember]
		[Property(ValueType = typeof(uint?), FormatString = "X8", DisplayString = "Sensor test status")]
		Sensor_Status,
		[EnumMember]
		[Property(ValueType = typeof(float?), FormatString = "f1", Units = "°C", DisplayString = "Sensor temperature")]
		Sensor_Temperature,
		/// <summary>
		/// The overall status uses X8 like the sensor fields. Each of its 32 bits is then shown as
		/// part of a fixed-width hex word.
		/// </summary>
		[EnumMember]
		[Property(ValueType = typeof(uint?), FormatString = "X8", DisplayString = "Status")]
		Status
	}
}
