/*
 * Lists the property keys of the detector control. These cover capability flags for handset,
 * homing, insertion, proximity, tilt and camera, matching flags that put each part into
 * simulation, the homing state, movement activity and a synchronization target. Each key except
 * Unknown carries a display string, and all but two also carry the type of the value they hold.
 * Members are written by name in JSON, and their numeric values follow declaration order from 1.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl
{
    using System.Runtime.Serialization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using PropertyBag;
    using Acquisition;

    [DataContract(Name = "DetectorControlPropertyId", Namespace = "http://schemas.vendor.example/saturn/common/detectorcontrol")]
    [JsonConverter(typeof (StringEnumConverter))]
    public enum DetectorControlPropertyId
	{
        [EnumMember]
        Unknown = 0,
        [EnumMember]
        [Property(DisplayString = "Has handset", ValueType = typeof (bool))]
        HasHandset,
        [EnumMember]
        [Property(DisplayString = "Has homing", ValueType = typeof (bool))]
        HasHoming,
        [EnumMember]
        [Property(DisplayString = "Has insertion control", ValueType = typeof(bool))]
        HasInsertion,
        [EnumMember]
        [Property(DisplayString = "Has proximity control", ValueType = typeof (bool))]
        HasProximity,
        [EnumMember]
        [Property(DisplayString = "Has tilt control", ValueType = typeof(bool))]
        HasTilt,
        [EnumMember]
        [Property(DisplayString = "Has camera", ValueType = typeof(bool))]
        HasCamera,
        [EnumMember]
        [Property(DisplayString = "Homed", ValueType = typeof (bool))]
        Homed,
        /// <summary>
        /// HomeDetector and DisconnectCANProgramming are the only keys besides Unknown that declare
        /// no value type.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Home detector")]
        HomeDetector,
        [EnumMember]
        [Property(DisplayString = "Disconnect CAN for Programming")]
        DisconnectCANProgramming,
        /// <summary>
        /// The value type is the MovementActivity enum declared in this namespace.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Movement activity", ValueType = typeof(MovementActivity))]
        MovementActivity,
        [EnumMember]
        [Property(DisplayString = "Simulated camera", ValueType = typeof(bool))]
        SimulatedCamera,
        [EnumMember]
        [Property(DisplayString = "Simulated detector", ValueType = typeof(bool))]
        SimulatedDetector,
        [EnumMember]
        [Property(DisplayString = "Simulated handset", ValueType = typeof (bool))]
        SimulatedHandset,
        [EnumMember]
        [Property(DisplayString = "Simulated insertion", ValueType = typeof(bool))]
        SimulatedInsertion,
        [EnumMember]
        [Property(DisplayString = "Simulated proximity", ValueType = typeof(bool))]
        SimulatedProximity,
        [EnumMember]
        [Property(DisplayString = "Simulated tilt", ValueType = typeof(bool))]
        SimulatedTilt,
        /// <summary>
        /// SynchronizationTarget comes from the Acquisition namespace imported above.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Synchronization target", ValueType = typeof(SynchronizationTarget))]
        SynchronizationTarget
    }
}
