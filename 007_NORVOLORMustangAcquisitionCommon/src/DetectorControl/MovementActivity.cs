/*
 * Names what the detector is doing, idle or one of its motions, and what started a movement:
 * handset, software control or interlock.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl
{
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    [DataContract(Name = "MovementActivity", Namespace = "http://schemas.vendor.example/saturn/common/detectorcontrol")]
    [JsonConverter(typeof (Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum MovementActivity
    {
        [EnumMember]
        Unknown = 0,
        [EnumMember]
        AutoRetracting,
        [EnumMember]
        Homing,
        [EnumMember]
        Idle,
        [EnumMember]
        Inserting,
        [EnumMember]
        Retracting,
        [EnumMember]
        TiltingDown,
        [EnumMember]
        TiltingUp
    }

    /// <summary>
    /// MovementInitiator carries no JsonConverter or DataContract, so by default Newtonsoft writes
    /// it as a number, unlike MovementActivity.
    /// </summary>
    public enum MovementInitiator
    {
        [EnumMember]
        Unknown = 0,
        [EnumMember]
        InitiatorHandset,
        [EnumMember]
        InitiatorSWControl,
        [EnumMember]
        InitiatorInterlock
    }
}
