/*
 * Lists property identifiers shared by every detector type, each tagged with display text, units,
 * format and value type through the Property attribute. As with the other detector enums, members
 * are numbered from Unknown = 0 and serialize by name through DataContract and
 * StringEnumConverter.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector
{
    /// <summary>
    /// Properties common to all detectors.
    /// </summary>
    [DataContract(Namespace = IdProvider.Ed.Detector, Name = nameof(DetectorPropertyId))]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum DetectorPropertyId
    {
        [EnumMember]
        Unknown,
        /// <summary>
        /// Area is stored as a double in mm2 and shown with three decimals, so 30.0 displays as
        /// "30.000".
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Detector area", Units = "mm2", FormatString = "f3", ValueType = typeof(double))]
        DetectorArea,
        [EnumMember]
        [Property(DisplayString = "Detector package id", ValueType = typeof(string))]
        DetectorPackageId,
        [EnumMember]
        [Property(DisplayString = "Detector type id", ValueType = typeof(string))]
        DetectorTypeId,
        [EnumMember]
        [Property(DisplayString = "Electronics id", ValueType = typeof(string))]
        ElectronicsId,
        [EnumMember]
        [Property(DisplayString = "Windowless", ValueType = typeof(bool))]
        Windowless,
        [EnumMember]
        [Property(DisplayString = "Operating Mode", ValueType = typeof(PropertyParameterTypes.Operation.OperatingMode))]
        OperatingMode,
        [EnumMember]
        [Property(DisplayString = "Operating State", ValueType = typeof(PropertyParameterTypes.Operation.OperatingState))]
        OperatingState,
        [EnumMember]
        [Property(DisplayString = "Has a Vacuum Sensor", ValueType = typeof(PropertyParameterTypes.Operation.VacuumSensorAvailable))]
        HasVacuumSensor,
        [EnumMember]
        [Property(DisplayString = "Vacuum State", ValueType = typeof(PropertyParameterTypes.Vacuum.VacuumState))]
        VacuumState,
        /// <summary>
        /// No ValueType is set, so this entry names an action rather than a stored value.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Watchdog kick")]
        WatchdogKick,
        /// <summary>
        /// The period is a double in seconds and has no FormatString, unlike the area above.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Watchdog timeout period", Units = "s", ValueType = typeof(double))]
        WatchdogTimeoutPeriod,
    }
}
