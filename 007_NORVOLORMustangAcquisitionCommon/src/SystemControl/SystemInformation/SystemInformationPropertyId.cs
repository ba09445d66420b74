/*
 * Keys the system information properties, each tagged with a display string and a value type. Text
 * uses string, counts and versions use numbers, clocks use DateTime, and framework and Pl versions
 * use ComponentVersion. Other entries use enums from the firmware update, LED and product model
 * namespaces. Numbers are implicit from zero in declaration order, and LedState and AssemblyId
 * follow the otherwise alphabetical list, so placing them at the end leaves earlier numbers
 * unchanged.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.FirmwareUpdate;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.Led;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.SystemInformation
{
	[DataContract(Namespace = "http://schemas.vendor.example/saturn/common/systemcontrol/systeminformation", Name = "SystemInformationPropertyId")]
    [JsonConverter(typeof(StringEnumConverter))]
	public enum SystemInformationPropertyId
	{	
        [EnumMember]
		Unknown,
		[EnumMember][Property(DisplayString = "Build time stamp", ValueType = typeof(string))]
		BuildTimeStamp,
		[EnumMember][Property(DisplayString = "Downstream device being updated", ValueType = typeof(string))]
		DownstreamDeviceBeingUpdated,
		/// <summary>
		/// A byte holds 0 to 255, enough for a percentage, and Units names the unit as %.
		/// </summary>
		[EnumMember][Property(DisplayString = "Downstream device firmware update progress percent", ValueType = typeof(byte), Units = "%")]
		DownstreamDeviceFirmwareUpdateProgressPercent,
		[EnumMember][Property(DisplayString = "Downstream device firmware update status", ValueType = typeof(FirmwareUpdateStatus))]
		DownstreamDeviceFirmwareUpdateStatus,
		[EnumMember][Property(DisplayString = "Downstream device firmware update task", ValueType = typeof(string))]
		DownstreamDeviceFirmwareUpdateTask,
		/// <summary>
		/// A short count, matching the short counters in FirmwareUpdatePropertyId.
		/// </summary>
		[EnumMember][Property(DisplayString = "Downstream devices requiring firmware update", ValueType = typeof(short))]
		DownstreamDevicesRequiringFirmwareUpdateCount,
		[EnumMember][Property(DisplayString = "Error reason", ValueType = typeof(string))]
		ErrorReason,
		/// <summary>
		/// ComponentVersion comes from the ComponentManagement namespace and is shared with
		/// PlVersion.
		/// </summary>
		[EnumMember][Property(DisplayString = "Framework version", ValueType = typeof(ComponentVersion))]
		FrameworkVersion,
		[EnumMember][Property(DisplayString = "Hardware version", ValueType = typeof(int))]
		HardwareVersion,
		[EnumMember][Property(DisplayString = "Host name", ValueType = typeof(string))]
		HostName,
		[EnumMember][Property(DisplayString = "Mac address", ValueType = typeof(string))]
		MacAddress,
		[EnumMember][Property(DisplayString = "Manufactured date/time", ValueType = typeof(System.DateTime))]
		ManufacturedDateTime,
		[EnumMember][Property(DisplayString = "Pl version", ValueType = typeof(ComponentVersion))]
		PlVersion,
		[EnumMember][Property(DisplayString = "Product model", ValueType = typeof(ProductModel))]
		ProductModel,
		[EnumMember][Property(DisplayString = "Rpm source version", ValueType = typeof(string))]
		RpmSourceVersion,
		/// <summary>
		/// Read as a .NET numeric format, X6 gives uppercase hex padded to six digits, so 255 shows
		/// as 0000FF; longer values are not cut.
		/// </summary>
		[EnumMember][Property(DisplayString = "Serial number", ValueType = typeof(uint), FormatString="X6")]
		SerialNumber,
		[EnumMember][Property(DisplayString = "System date/time", ValueType = typeof(System.DateTime))]
		SystemDateTime,
		[EnumMember][Property(DisplayString = "Update protocol version", ValueType = typeof(UpdateProtocolVersion))]
		UpdateProtocolVersion,
		/// <summary>
		/// Typed by LedStateIndication, so it reports one of that enum's eleven states.
		/// </summary>
		[EnumMember][Property(DisplayString = "Led state", ValueType = typeof(LedStateIndication))]
		LedState,
        [EnumMember][Property(DisplayString = "Assembly id", ValueType = typeof(string))]
        AssemblyId
    };
}
