/*
 * Keys the system control properties. Each member carries a display string, and all but three have
 * IoState as their value type, so most entries hold an Active or Inactive state for a supply,
 * interlock, LED, reset or status signal. Members are grouped by prefix and numbered implicitly
 * from zero. Json.NET and the data contract write names, but inserting a member still shifts every
 * later number. Reboot, RestartFirmware and Ed_AutodetectDetectors carry no ValueType.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.Io;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl
{
	[DataContract(Namespace = "http://schemas.vendor.example/systemcontrol", Name = "SystemControlPropertyId")]
    [JsonConverter(typeof(StringEnumConverter))]
	public enum SystemControlPropertyId
	{	
        [EnumMember]
		Unknown,
		[EnumMember][Property(DisplayString = "Debug - trigger", ValueType = typeof(IoState))]
		Debug_Trigger,
		/// <summary>
		/// The five Ebsd entries enable separate supplies: camera, isolated detector, detector,
		/// detector diagnostics and handset.
		/// </summary>
		[EnumMember][Property(DisplayString = "Ebsd - camera power enable", ValueType = typeof(IoState))]
		Ebsd_CameraPsu_Enable,
		[EnumMember][Property(DisplayString = "Ebsd - detector isolated power enable", ValueType = typeof(IoState))]
		Ebsd_DetectorIsoPsu_Enable,
		[EnumMember][Property(DisplayString = "Ebsd - detector power enable", ValueType = typeof(IoState))]
		Ebsd_DetectorPsu_Enable,
		[EnumMember][Property(DisplayString = "Ebsd - detector power diagnostics enable", ValueType = typeof(IoState))]
		Ebsd_DetectorPsuDiagnostics_Enable,
		[EnumMember][Property(DisplayString = "Ebsd - handset power enable", ValueType = typeof(IoState))]
		Ebsd_HandsetPsu_Enable,
		/// <summary>
		/// Ed detector power is set per channel, 0 to 3, while each diagnostics enable covers a
		/// channel pair, 0 and 1 or 2 and 3.
		/// </summary>
		[EnumMember][Property(DisplayString = "Ed - channel 0 detector power enable", ValueType = typeof(IoState))]
		Ed_0_DetectorPower_Enable,
		[EnumMember][Property(DisplayString = "Ed - channel 0 and 1 diagnostics enable", ValueType = typeof(IoState))]
		Ed_0_1_Diagnostics_Enable,
		[EnumMember][Property(DisplayString = "Ed - channel 1 detector power enable", ValueType = typeof(IoState))]
		Ed_1_DetectorPower_Enable,
		[EnumMember][Property(DisplayString = "Ed - channel 2 detector power enable", ValueType = typeof(IoState))]
		Ed_2_DetectorPower_Enable,
		[EnumMember][Property(DisplayString = "Ed - channel 2 and 3 diagnostics enable", ValueType = typeof(IoState))]
		Ed_2_3_Diagnostics_Enable,
		[EnumMember][Property(DisplayString = "Ed - channel 3 detector power enable", ValueType = typeof(IoState))]
		Ed_3_DetectorPower_Enable,
		/// <summary>
		/// Has no ValueType, unlike its IoState neighbours.
		/// </summary>
		[EnumMember][Property(DisplayString = "Ed - autodetect detectors")]
		Ed_AutodetectDetectors,
		[EnumMember][Property(DisplayString = "Ed - psu enable", ValueType = typeof(IoState))]
		Ed_Psu_Enable,
		[EnumMember][Property(DisplayString = "Imaging - psu enable", ValueType = typeof(IoState))]
		Imaging_Psu_Enable,
		/// <summary>
		/// The seven Interlock entries cover the 5V socket, two drives, relay drive and diagnostic,
		/// and two sense lines.
		/// </summary>
		[EnumMember][Property(DisplayString = "Interlock - 5V socket", ValueType = typeof(IoState))]
		Interlock_5VSocket,
		[EnumMember][Property(DisplayString = "Interlock - drive 1", ValueType = typeof(IoState))]
		Interlock_Drive1,
		[EnumMember][Property(DisplayString = "Interlock - drive 2", ValueType = typeof(IoState))]
		Interlock_Drive2,
		[EnumMember][Property(DisplayString = "Interlock - relay diagnostic", ValueType = typeof(IoState))]
		Interlock_RelayDiagnostic,
		[EnumMember][Property(DisplayString = "Interlock - relay drive", ValueType = typeof(IoState))]
		Interlock_RelayDrive,
		[EnumMember][Property(DisplayString = "Interlock - sense 1", ValueType = typeof(IoState))]
		Interlock_Sense1,
		[EnumMember][Property(DisplayString = "Interlock - sense 2", ValueType = typeof(IoState))]
		Interlock_Sense2,
		/// <summary>
		/// Each LED colour is its own IoState entry, separate from the LedStateIndication reported
		/// through SystemInformationPropertyId.
		/// </summary>
		[EnumMember][Property(DisplayString = "Led - blue", ValueType = typeof(IoState))]
		Led_Blue,
		[EnumMember][Property(DisplayString = "Led - green", ValueType = typeof(IoState))]
		Led_Green,
		[EnumMember][Property(DisplayString = "Led - red", ValueType = typeof(IoState))]
		Led_Red,
		[EnumMember][Property(DisplayString = "Power button", ValueType = typeof(IoState))]
		Power_Button,
		/// <summary>
		/// Reboot and RestartFirmware, below, carry no ValueType.
		/// </summary>
		[EnumMember][Property(DisplayString = "Reboot")]
		Reboot,
		/// <summary>
		/// The four Reset entries each hold an IoState for one reset signal.
		/// </summary>
		[EnumMember][Property(DisplayString = "Reset -internal gpio", ValueType = typeof(IoState))]
		Reset_InternalGpio,
		[EnumMember][Property(DisplayString = "Reset - mux 1", ValueType = typeof(IoState))]
		Reset_Mux1,
		[EnumMember][Property(DisplayString = "Reset - mux 2", ValueType = typeof(IoState))]
		Reset_Mux2,
		[EnumMember][Property(DisplayString = "Reset - pca9548 i2c mux", ValueType = typeof(IoState))]
		Reset_PCA9548Mux,
		[EnumMember][Property(DisplayString = "Restart firmware")]
		RestartFirmware,
		/// <summary>
		/// Last member; a new entry placed after it leaves every existing number unchanged.
		/// </summary>
		[EnumMember][Property(DisplayString = "Status - 5VSB ok", ValueType = typeof(IoState))]
		Status_5VSBOk

	};
}
