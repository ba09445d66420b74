/*
 * Abstract data-contract base for a monitored item, holding its id, display name, monitoring
 * interval, whether its value is checked and the action taken when it goes out of limits. These
 * are fixed at construction; LastUpdate is the one member with a public setter.
 */
using System;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemDiagnostics.Monitoring
{
  [Serializable]
  [DataContract(
    Name = "MonitoredObjectInfo",
    Namespace = "http://vendor.example/saturn/common/monitoring")]
  public abstract class MonitoredObjectInfo
  {
    /// <summary>
    /// JsonConstructor makes Newtonsoft.Json build instances through this constructor, matching
    /// parameter names to JSON property names.
    /// </summary>
    [Newtonsoft.Json.JsonConstructor]
    public MonitoredObjectInfo(
      MonitoringPropertyId itemId,
      string displayName,
      TimeSpan monitoringInterval,
      Boolean checkValue,
      OutOfLimitsAction outOfLimitsAction)
    {
      ItemId = itemId;
      DisplayName = displayName;
      MonitoringInterval = monitoringInterval;
      CheckValue = checkValue;

      OutOfLimitsAction = outOfLimitsAction;
    }

    [DataMember]
    public Boolean CheckValue { get; private set; }

    [DataMember]
    public string DisplayName { get; private set; }

    [DataMember]
    public MonitoringPropertyId ItemId { get; private set; }

    [DataMember]
    public DateTime LastUpdate { get; set; }

    [DataMember]
    public TimeSpan MonitoringInterval { get; private set; }

    [DataMember]
    public OutOfLimitsAction OutOfLimitsAction { get; private set; }
  }
}
