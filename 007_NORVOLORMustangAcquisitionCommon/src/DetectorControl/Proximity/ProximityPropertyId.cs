using System;
using System.Runtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl.Proximity
{
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DeviceIdentity;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;

    /// <summary>
    /// Proximity sensor property identifiers.
    /// </summary>
    [DataContract( Namespace = @"http://norvolor.dorlezo.instruments.com/saturn/common/detectorcontrol/proximity" )]
    [JsonConverter( typeof( StringEnumConverter ) )]
    // The (DisplayString, FormatString, Units) bag of properties are ignored if the enum member doesn't have a PropertyAttribute.
    // This makes doing fine-grained development easier.
    public enum ProximityPropertyId
    {
        /// <summary>
        /// Lets us catch default non-initialised properties.
        /// </summary>
        [EnumMember]
        Unknown=0,

        /// <summary>
        /// Sensor programmed to detect alert state?
        /// </summary>
        [EnumMember]
        [Property(DisplayString="Alert", ValueType=typeof(bool) )]
        Alert,

        /// <summary>
        /// Turn on all sensors override off
        /// </summary>
        [EnumMember]
        [Property( DisplayString = "Alert behaviour override", ValueType = typeof( bool ) )]
        AlertBehaviourOverride,

        /// <summary>
        /// sensors alerted when switched on
        /// </summary>
        [EnumMember]
        [Property( DisplayString = "Alert behaviour override auto", ValueType = typeof( bool ) )]
        AlertBehaviourOverrideAuto,

        /// <summary>
        /// No ValueType is given, so this acts as a command rather than a stored value, like
        /// RaiseAlert.
        /// </summary>
        [EnumMember]
        [Property( DisplayString = "Clear alert" )]
        ClearAlert,

        /// <summary>
        /// The value is a DeviceIdentity HardwareId enum, so it serialises by name rather than as
        /// the raw byte.
        /// </summary>
        [EnumMember]
        [Property( DisplayString = "I2C hardware id", ValueType= typeof( HardwareId ) )]
        HardwareId,

        /// <summary>
        /// Typed as a byte. Widening it would change the value type consumers read from the bag.
        /// </summary>
        [EnumMember]
        [Property( DisplayString = "Hardware revision", ValueType= typeof( byte ) )]
        HardwareRevision, // Actually the PIC Processor Revision register.

        /// <summary>
        /// A byte count, so at most 255 sensors can be reported.
        /// </summary>
        [EnumMember]
        [Property( DisplayString = "Number of sensors", ValueType=typeof( byte ) )]
        NumberOfSensors,

        /// <summary>
        /// Also valueless, a command paired with ClearAlert.
        /// </summary>
        [EnumMember]
        [Property( DisplayString = "Raise alert" )]
        RaiseAlert,

        /// <summary>
        /// The running application (firmware) identifier.
        /// </summary>
        [EnumMember]
        [Property( DisplayString = "Running app id", ValueType = typeof( RunningAppId ) )]
        RunningAppId,

        /// <summary>
        /// Sensor enable bitfield.
        /// </summary>
        [EnumMember]
        [Property( DisplayString = "Sensor enable", ValueType = typeof( bool ) )]
        SensorEnable,

        /// <summary>
        /// Sensor location index {1,     2,    3}
        /// </summary>
        [EnumMember]
        [Property( DisplayString = "Location", ValueType = typeof( SensorLocation ) )]
        SensorLocation,

        /// <summary>
        /// Sensor value. ADC output.
        /// </summary>
        [EnumMember]
        [Property( DisplayString = "Sensor value", ValueType = typeof( ushort ) )]
        SensorValue,

        /// <summary>
        /// A ushort, so the version must fit in 0 to 65535.
        /// </summary>
        [EnumMember]
        [Property( DisplayString = "Software version", ValueType = typeof( ushort ) )]
        SoftwareVersion,

        /// <summary>
        /// Sensor threshold (ADC output for this sensor).
        /// </summary>
        [EnumMember]
        [Property( DisplayString = "Threshold", ValueType = typeof( ushort ) )]
        Threshold,

        /// <summary>
        /// Holds the most recent ProximityStateTransition, not a history. A new event replaces the
        /// earlier one.
        /// </summary>
        [EnumMember]
        [Property( DisplayString = "Last Transition Event", ValueType = typeof(ProximityStateTransition) )]
        StateTransitionEvent,

        /// <summary>
        /// Holds the ProximityState enum. Its Invalid member is 0, so a default reads as Invalid,
        /// not Unknown.
        /// </summary>
        [EnumMember]
        [Property( DisplayString = "Current Proximity State", ValueType = typeof(ProximityState) )]
        ProximityState,

        /// <summary>
        /// A distance in millimetres measured from zero. The units sit in the label because no
        /// Units value is set.
        /// </summary>
        [EnumMember]
        [Property( DisplayString = "Zone where prox is off (mm from 0)", ValueType= typeof(double) )]
        ProxOffZone,
        
        /// <summary>
        /// A bool flag meaning the off zone is greater than zero, despite the "Changed" name.
        /// </summary>
        [EnumMember]
        [Property( DisplayString = "Prox off zone > 0", ValueType= typeof(bool) )]
        ProxOffZoneChanged,

        /// <summary>
        /// Members have no explicit values. Appending keeps earlier numbers stable, but inserting
        /// in the middle shifts every later member.
        /// </summary>
        [EnumMember]
        [Property( DisplayString = "Proximity powered", ValueType = typeof( bool ) )]
        ProximityPower
    }
}
