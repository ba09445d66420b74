/*
 * Sentinel measurement option flags, plus a byte-sized message severity scale nested in a static
 * class, so it is referenced as SentinelMessageSeverity.MessageSeverity.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel
{
	[Flags]
	public enum SentinelMeasurementItemType
	{
		Interval = 0x01,
		Spot = 0x02,
	}


	[Flags]
	public enum SentinelMeasurementFields
	{
		Average = 0x01,
		Minimum = 0x02,
		Maximum = 0x04,
		/// <summary>
		/// All is 0x07, the union of Average, Minimum and Maximum (0x01 | 0x02 | 0x04).
		/// </summary>
		All = 0x07,
	}

	public static class SentinelMessageSeverity
	{
		[Serializable]
		[DataContract(Name = "Severity", Namespace = "http://contracts.example/saturn/common/sentinel")]
		public enum MessageSeverity : byte
		{
			Unknown = 0x00,
			Working = 0x01,
			Query = 0x02,
			Suboptimal = 0x03,
			LiableToFail = 0x04,
			NotWorking = 0x05,
		}
	}
}
