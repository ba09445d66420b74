/*
 * Reports where a machine was when a position fix was taken: coordinates, altitude, heading, speed
 * and horizontal accuracy, or a manual location text. Only FixedAtDateTime is marked required. The
 * class has no constructor of its own and no logic, so the caller sets every value.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel.MachineLocation
{
    using System;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    /// <summary>
    /// Machine location message class
    /// </summary>

    [Serializable]
    [DataContract(Namespace = "http://sentinel.example/saturn/common/sentinel/machinelocation", Name = "MachineLocationMessage")]
    public class MachineLocationMessage : CommonFields
    {
        [DataMember(IsRequired = true)]
        [JsonProperty(PropertyName = "FixedAtDateTime", Order = 8)]
        public string FixedAtDateTime { get; set; }

        /// <summary>
        /// Value types are never null, so unset numeric fields still serialize as 0 and are not
        /// dropped by the logger's null-ignoring JSON settings; an unset value and a real zero look
        /// the same in the output.
        /// </summary>
        [DataMember(IsRequired = false)]
        [JsonProperty(PropertyName = "Latitude", Order = 9)]
        public double Latitude { get; set; }

        [DataMember(IsRequired = false)]
        [JsonProperty(PropertyName = "Longitude", Order = 10)]
        public double Longitude { get; set; }

        [DataMember(IsRequired = false)]
        [JsonProperty(PropertyName = "Altitude", Order = 11)]
        public double Altitude { get; set; }

        [DataMember(IsRequired = false)]
        [JsonProperty(PropertyName = "Heading", Order = 12)]
        public double Heading { get; set; }

        [DataMember(IsRequired = false)]
        [JsonProperty(PropertyName = "Speed", Order = 13)]
        public double Speed { get; set; }

        [DataMember(IsRequired = false)]
        [JsonProperty(PropertyName = "HorizontalAccuracy", Order = 14)]
        public int HorizontalAccuracy { get; set; }

        /// <summary>
        /// A string, so unlike the numeric fields it is left out of the logger's JSON when null.
        /// </summary>
        [DataMember(IsRequired = false)]
        [JsonProperty(PropertyName = "ManualLocation", Order = 15)]
        public string ManualLocation { get; set; }
    };
}
