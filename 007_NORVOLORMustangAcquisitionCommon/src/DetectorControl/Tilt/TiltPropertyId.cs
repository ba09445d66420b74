using System;
using System.Runtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl.Tilt
{
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;

    /// <summary>
    /// Tilt controller property identifiers.
    /// </summary>
    [DataContract( Namespace = @"http://norvolor.dorlezo.instruments.com/saturn/common/detectorcontrol/tilt" )]
    [JsonConverter( typeof( StringEnumConverter ) )]
    // The (DisplayString, FormatString, Units) bag of properties are ignored if the enum member doesn't have a PropertyAttribute.
    // This makes doing fine-grained development easier.
    public enum TiltPropertyId
    {
        /// <summary>
        /// Lets us catch default non-initialised properties.
        /// </summary>
        [EnumMember]
        Unknown = 0,

        /// <summary>
        /// Gets or sets the detector's current tilt angle.
        /// </summary>
        [EnumMember]
        [Property(DisplayString="Angle", FormatString="f3", Units="°", ValueType=typeof( double ) )]
        Angle,

        /// <summary>
        /// Gets or sets the detector's current tilt angle state.
        /// </summary>
        [EnumMember]
        [Property( DisplayString = "Angle state", ValueType = typeof( TiltAngleState ) )]
        AngleState,

        /// <summary>
        /// Distance from tilt point to encoder
        /// </summary>
        [EnumMember]
        [Property( DisplayString = "Distance from tilt point to encoder", FormatString = "f3", Units = "mm", ValueType = typeof( double ) )]
        DistanceFromTiltPointToEncoder_mm,

        /// <summary>
        /// Gets or sets the detector's current tilt elevation.
        /// </summary>
        [EnumMember]
        [Property( DisplayString = "Elevation", FormatString = "f3", Units = "mm", ValueType = typeof( double ) )]
        Elevation,

        /// <summary>
        /// Shown as a bool flag. It has no format or units, so it is displayed as is.
        /// </summary>
        [EnumMember]
        [Property( DisplayString = "Has absolute position", ValueType = typeof( bool ) )]
        HasAbsolutePosition,

        /// <summary>
        /// Gets or sets the maximum tilt movement.
        /// </summary>
        [EnumMember]
        [Property( DisplayString = "Maximum speed", Units = "%", ValueType = typeof( double ) )]
        MaximumSpeed,

        /// <summary>
        /// Gets or sets the detector's current tilt soft stop angle entry value in the Lower text box
        /// </summary>
        [EnumMember]
        [Property( DisplayString = "Soft stop angle (lower)", FormatString = "f3", Units = "°", ValueType = typeof( double ) )]
        SoftStopAngle_Lower,

        /// <summary>
        /// Gets or sets the detector's current tilt soft stop angle entry value in the upper text box
        /// </summary>
        [EnumMember]
        [Property( DisplayString = "Soft stop angle (upper)", FormatString = "f3", Units = "°", ValueType = typeof( double ) )]
        SoftStopAngle_Upper,
        
        /// <summary>
        /// Gets or sets the detector's current step size.
        /// </summary>
        [EnumMember]
        [Property( DisplayString = "Step size", FormatString = "f3", Units = "°", ValueType = typeof( double ) )]
        StepSize,

        /// <summary>
        /// Tilt operation timeout when running at maximum speed (DecimalUpDown: Increment 1.0, 1.0, 60.0)
        /// </summary>
        [EnumMember]
        [Property( DisplayString = "Timeout at maximum speed", Units = "s", ValueType = typeof( double ) )]
        TimeoutAtMaximumSpeed_s,

        /// <summary>
        /// A nullable byte, so null can mean no reading, separate from a gain of 0.
        /// </summary>
        [EnumMember]
        [Property( DisplayString = "Tilt Encoder Gain", ValueType = typeof( byte? ) )]
        EncoderGain,

        /// <summary>
        /// A nullable byte as well, so null and 0 stay distinct.
        /// </summary>
        [EnumMember]
        [Property( DisplayString = "Tilt Encoder Error", ValueType = typeof( byte? ) )]
        EncoderError,
    };
}
