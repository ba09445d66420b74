/*
 * Monitored item whose value is an enum: it keeps a fixed nominal value and a settable latest
 * value, and the base CheckValue flag follows from whether a nominal value was given.
 */
using System;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemDiagnostics.Monitoring
{
  [Serializable]
  [DataContract(
    Name = "MonitoredPropertyInfo",
    Namespace = "http://vendor.example/saturn/common/monitoring")]
  public class MonitoredPropertyInfo: MonitoredObjectInfo
  {
    [Newtonsoft.Json.JsonConstructor]
    public MonitoredPropertyInfo(
      MonitoringPropertyId itemId,
      string displayName,
      TimeSpan monitoringInterval,
      Enum nominalValue,
      OutOfLimitsAction outOfLimitsAction)
      : base(itemId, displayName, monitoringInterval, (nominalValue != null) ? true : false, outOfLimitsAction)
    {
      NominalValue = nominalValue;
    }

    [DataMember]
    public Enum LatestValue { get; set; }

    [DataMember]
    public Enum NominalValue { get; private set; }
  }
}
