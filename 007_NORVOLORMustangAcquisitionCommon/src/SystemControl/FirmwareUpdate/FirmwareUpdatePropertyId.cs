/*
 * Identifies firmware update properties, each tagged with a display string and, for the two
 * counters, a short value type.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.FirmwareUpdate
{
	[DataContract(Namespace = "http://schemas.vendor.example/saturn/common/systemcontrol/firmwareupdate", Name = "FirmwareUpdatePropertyId")]
    [JsonConverter(typeof(StringEnumConverter))]
	public enum FirmwareUpdatePropertyId
	{	
        /// <summary>
        /// Unknown takes the value zero, the enum default.
        /// </summary>
        [EnumMember]
		Unknown,
		[EnumMember][Property(DisplayString = "Firmware update attempt count", ValueType = typeof(short))]
		FirmwareUpdateAttemptCount,
		[EnumMember][Property(DisplayString = "Firmware update test count", ValueType = typeof(short))]
		FirmwareUpdateTestCount,
		/// <summary>
		/// Carries no ValueType, unlike the two counters above.
		/// </summary>
		[EnumMember][Property(DisplayString = "Reset firmware update attempt count")]
		ResetFirmwareUpdateAttemptCount
	};
}
