/*
 * Describes one functional test item as a data contract: its id, display name and format, sampling
 * interval and units, optional limits with an out-of-limits action, and a latest value with its
 * update time. The descriptive members have private setters, so only the constructors fill them in
 * code. Each constructor writes a trace line to the Console logger.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;
using log4net;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemDiagnostics.Monitoring;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemDiagnostics.FunctionalTest
{
	[DataContract(Namespace = "http://data.example/saturn/common/functionaltest", Name = "FTItemInfo")]
	public class FTItemInfo
	{
		private static readonly ILog logConsole = LogManager.GetLogger("Console");
		/// <summary>
		/// Chains to the no-limits constructor with empty strings and a zero interval, so one call
		/// logs two lines.
		/// </summary>
		public FTItemInfo() : this(string.Empty, string.Empty, string.Empty, TimeSpan.Zero, string.Empty)
		{
			logConsole.Info("[FT Sample Test] FTItemInfo");
		}

		public FTItemInfo(string itemId, string displayName, string formatString, TimeSpan monitoringInterval, string units)
		{
			logConsole.Info("[FT Sample Test] FTItemInfo 1");
			ItemId = itemId;
			DisplayName = displayName;
			FormatString = formatString;
			MonitoringInterval = monitoringInterval;
			Units = units;
			// Without limits, MinimumLimit and MaximumLimit keep their default of 0, so read them
			// only when HasLimits is true.
			HasLimits = false;
			OutOfLimitsAction = OutOfLimitsAction.NoAction;
		}

		public FTItemInfo(string itemId, string displayName, string formatString, TimeSpan monitoringInterval, string units, double minimumLimit, double maximumLimit, OutOfLimitsAction outOfLimitsAction)
		{
			logConsole.Info("[FT Sample Test] FTItemInfo 2");
			ItemId = itemId;
			DisplayName = displayName;
			FormatString = formatString;
			MonitoringInterval = monitoringInterval;
			Units = units;
			HasLimits = true;
			MinimumLimit = minimumLimit;
			MaximumLimit = maximumLimit;
			OutOfLimitsAction = outOfLimitsAction;
		}


		[DataMember]
		public string DisplayName
		{
			get;
			private set;
		}

		[DataMember]
		public string FormatString
		{
			get;
			private set;
		}

		[DataMember]
		public bool HasLimits
		{
			get;
			private set;
		}

		[DataMember]
		public string ItemId
		{
			get;
			private set;
		}

		/// <summary>
		/// LastUpdate and LatestValue are the only members callers can change after construction.
		/// </summary>
		[DataMember]
		public DateTime LastUpdate
		{
			get;
			set;
		}

		[DataMember]
		public double LatestValue
		{
			get;
			set;
		}

		[DataMember]
		public double MaximumLimit
		{
			get;
			private set;
		}

		[DataMember]
		public double MinimumLimit
		{
			get;
			private set;
		}

		[DataMember]
		public TimeSpan MonitoringInterval
		{
			get;
			private set;
		}

		[DataMember]
		public OutOfLimitsAction OutOfLimitsAction
		{
			get;
			private set;
		}

		[DataMember]
		public string Units
		{
			get;
			private set;
		}
	}
}
