/*
 * Describes one monitored item as a data contract: a MonitoringPropertyId, display name and
 * format, sampling interval and units, a scale factor and offset, optional limits with an
 * out-of-limits action, and raw and converted latest readings with their update time. The
 * constructor that runs decides HasLimits. The descriptive members have private setters, so only
 * the constructors set them in code.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemDiagnostics.Monitoring
{
	[DataContract(Namespace = "http://data.example/saturn/common/monitoring", Name = "MonitoredItemInfo")]
	public class MonitoredItemInfo
	{
		/// <summary>
		/// Json.NET builds instances through this constructor, binding JSON properties to
		/// parameters by name.
		/// </summary>
		[JsonConstructor]
		public MonitoredItemInfo(MonitoringPropertyId itemId, string displayName, string formatString, TimeSpan monitoringInterval, string units, double scaleFactor, double offset)
		{
			ItemId = itemId;
			DisplayName = displayName;
			FormatString = formatString;
			MonitoringInterval = monitoringInterval;
			Units = units;
			ScaleFactor = scaleFactor;
			Offset = offset;
			// With no limits, the limit values stay 0 and the action is NoAction.
			HasLimits = false;
			OutOfLimitsAction = OutOfLimitsAction.NoAction;
		}

		public MonitoredItemInfo(MonitoringPropertyId itemId, string displayName, string formatString, TimeSpan monitoringInterval, string units, double scaleFactor, double offset, double minimumLimit, double maximumLimit, OutOfLimitsAction outOfLimitsAction)
		{
			ItemId = itemId;
			DisplayName = displayName;
			FormatString = formatString;
			MonitoringInterval = monitoringInterval;
			Units = units;
			ScaleFactor = scaleFactor;
			Offset = offset;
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
		public MonitoringPropertyId ItemId
		{
			get;
			private set;
		}

		[DataMember]
		public DateTime LastUpdate
		{
			get;
			set;
		}

		/// <summary>
		/// LatestRawValue and LatestValue are stored side by side; nothing in this type applies
		/// ScaleFactor or Offset to derive one from the other.
		/// </summary>
		[DataMember]
		public double LatestRawValue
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
		public double Offset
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
		public double ScaleFactor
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
