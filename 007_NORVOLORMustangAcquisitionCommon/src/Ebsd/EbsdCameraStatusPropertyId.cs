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
		[EnumMember]
		Unknown,

		[Property(ValueType = typeof(ulong?), FormatString = "X16", DisplayString = "Camera board id")]
		CameraBoard_Id,
		[Property(ValueType = typeof(float?), FormatString = "f3", Units = "V", DisplayString = "Camera board MGTAVCC")]
		CameraBoard_MGTAVCC,
		[Property(ValueType = typeof(float?), FormatString = "f3", Units = "V", DisplayString = "Camera board MGTVCCAUX")]
		CameraBoard_MGTVCCAUX,
		[Property(ValueType = typeof(float?), FormatString = "f3", Units = "V", DisplayString = "Camera board +1V")]
		CameraBoard_P1V,
		[Property(ValueType = typeof(float?), FormatString = "f3", Units = "V", DisplayString = "Camera board +1.2V CXP")]
		CameraBoard_P1V2_CXP,
		[Property(ValueType = typeof(float?), FormatString = "f3", Units = "V", DisplayString = "Camera board +1.2V MGTAVTT")]
		CameraBoard_P1V2_MGTAVTT,
		[Property(ValueType = typeof(float?), FormatString = "f3", Units = "V", DisplayString = "Camera board +1.5V")]
		CameraBoard_P1V5,
		[Property(ValueType = typeof(float?), FormatString = "f3", Units = "V", DisplayString = "Camera board +1.8V")]
		CameraBoard_P1V8,
		[Property(ValueType = typeof(float?), FormatString = "f3", Units = "V", DisplayString = "Camera board +2.5V")]
		CameraBoard_P2V5,
		[Property(ValueType = typeof(float?), FormatString = "f3", Units = "V", DisplayString = "Camera board +3.3V")]
		CameraBoard_P3V3,
		[Property(ValueType = typeof(float?), FormatString = "f3", Units = "V", DisplayString = "Camera board +5V")]
		CameraBoard_P5V,
		[Property(ValueType = typeof(float?), FormatString = "f1", Units = "°C", DisplayString = "Camera board temperature (CXP PHY)")]
		CameraBoard_Temperature_CXPPhy,
		[Property(ValueType = typeof(float?), FormatString = "f1", Units = "°C", DisplayString = "Camera board temperature (+5V regulator)")]
		CameraBoard_Temperature_P5VRegulator,
		[Property(ValueType = typeof(uint), DisplayString = "Camera board version")]
		CameraBoard_Version,
		[Property(ValueType = typeof(float?), FormatString = "f5", Units = "V", DisplayString = "Camera board version voltage")]
		CameraBoard_VersionVoltage,
		[Property(ValueType = typeof(float?), FormatString = "f3", Units = "V", DisplayString = "Camera board VTTDDR")]
		CameraBoard_VTTDDR,
		[Property(ValueType = typeof(float?), FormatString = "f3", Units = "V", DisplayString = "Camera board VTTREF")]
		CameraBoard_VTTRef,
		[EnumMember, Property(ValueType = typeof(bool), DisplayString = "Camera ready")]
		CameraReady,
		[Property(ValueType = typeof(float?), FormatString = "f1", Units = "°C", DisplayString = "FPGA temperature")]
		FPGA_Temperature,
		[Property(ValueType = typeof(string), DisplayString = "FPGA version")]
		FPGA_Version,
		[EnumMember]
		[Property(ValueType = typeof(ulong?), FormatString = "X16", DisplayString = "Sensor board id")]
		SensorBoard_Id,
		[Property(ValueType = typeof(float?), FormatString = "f3", Units = "V", DisplayString = "Sensor board +1.8VA")]
		SensorBoard_P1V8_VA,
		[Property(ValueType = typeof(float?), FormatString = "f3", Units = "V", DisplayString = "Sensor board +1.8VD")]
		SensorBoard_P1V8_VD,
		[Property(ValueType = typeof(float?), FormatString = "f3", Units = "V", DisplayString = "Sensor board +3.3VA")]
		SensorBoard_P3V3_VA,
		[Property(ValueType = typeof(float?), FormatString = "f3", Units = "V", DisplayString = "Sensor board +3.3VD")]
		SensorBoard_P3V3_VD,
		[Property(ValueType = typeof(float?), FormatString = "f3", Units = "V", DisplayString = "Sensor board +3.8V")]
		SensorBoard_P3V8,
		[Property(ValueType = typeof(float?), FormatString = "f1", Units = "°C", DisplayString = "Sensor board temperature (top)")]
		SensorBoard_Temperature_Top,
		[Property(ValueType = typeof(float?), FormatString = "f1", Units = "°C", DisplayString = "Sensor board temperature (bottom)")]
		SensorBoard_Temperature_Bottom,
		[Property(ValueType = typeof(float?), FormatString = "f5", Units = "V", DisplayString = "Sensor board version voltage")]
		SensorBoard_VersionVoltage,
		[Property(ValueType = typeof(uint?), FormatString = "X8", DisplayString = "Sensor id")]
		Sensor_Id,
		[Property(ValueType = typeof(uint?), FormatString = "X8", DisplayString = "Sensor test status")]
		Sensor_Status,
		[Property(ValueType = typeof(float?), FormatString = "f1", Units = "°C", DisplayString = "Sensor temperature")]
		Sensor_Temperature,
		[Property(ValueType = typeof(uint?), FormatString = "X8", DisplayString = "Status")]
		Status
	}
}
