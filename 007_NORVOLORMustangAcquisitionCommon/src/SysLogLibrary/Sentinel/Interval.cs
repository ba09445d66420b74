/*
 * Carries the start and end of a reporting period as two required strings. Neither their format
 * nor their order is checked, so callers decide the timestamp format.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel
{
    using System;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    /// <summary>
    /// Interval class
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://sentinel.example/saturn/common/sentinel", Name = "Interval")]
    public class Interval
    {
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "FromDateTime", Order = 1)]
        public string FromDateTime { get; set; }

        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "ToDateTime", Order = 2)]
        public string ToDateTime { get; set; }
    }
}
