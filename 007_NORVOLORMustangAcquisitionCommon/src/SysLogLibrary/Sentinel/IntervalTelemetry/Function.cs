/*
 * One named statistic and its value, both strings, inside an IntervalMeasurement. Name is written
 * to JSON under the key Function, while the data contract keeps the member name Name.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel.IntervalTelemetry
{
    using System;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    /// <summary>
    /// Function class
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://sentinel.example/saturn/common/sentinel/intervaltelemetry", Name = "Function")]
    public class Function
    {
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "Function", Order = 1)]
        public string Name { get; set; }

        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "Value", Order = 2)]
        public string Value { get; set; }

        public Function() 
        {
		}
        
        /// <summary>
        /// Stores both strings as given, without checking that the value parses as a number.
        /// </summary>
        public Function(string name, string value)
        {
            this.Name = name;
            this.Value = value;
        }
        
    }
}
