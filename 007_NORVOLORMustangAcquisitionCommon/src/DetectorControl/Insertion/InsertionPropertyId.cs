/*
 * Lists the property keys of the detector insertion drive. Each has a display string and a value
 * type, and physical quantities also carry a unit: percent for speed, millimetres for positions
 * and step size, and seconds for the timeout.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl.Insertion
{
    using System.Runtime.Serialization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using PropertyBag;

    [DataContract(Name = "InsertionPropertyId", Namespace = "http://schemas.vendor.example/saturn/common/detectorcontrol/insertion")]
    [JsonConverter(typeof (StringEnumConverter))]
    public enum InsertionPropertyId
	{
        [EnumMember]
        Unknown = 0,
		[EnumMember]
		[Property(DisplayString = "Backlash enable", ValueType = typeof(bool))]
		BacklashEnable,
		[EnumMember]
		[Property(DisplayString = "Has absolute position", ValueType = typeof(bool))]
		HasAbsolutePosition,
		[EnumMember]
		[Property(DisplayString = "Maximum speed", Units = "%", ValueType = typeof(double))]
		MaximumSpeed,
		/// <summary>
		/// FormatString f3 is the .NET fixed-point format with three decimals, so 12.3456 shows as
		/// 12.346.
		/// </summary>
		[EnumMember]
		[Property(DisplayString = "Position", FormatString="f3", Units = "mm", ValueType = typeof(double))]
		Position,
		/// <summary>
		/// The value type is the InsertionPositionState enum of this namespace.
		/// </summary>
		[EnumMember]
		[Property(DisplayString = "Position state", ValueType = typeof(InsertionPositionState))]
		PositionState,
		[EnumMember]
		[Property(DisplayString = "Soft stop position", FormatString="f3", Units = "mm", ValueType = typeof(double))]
		SoftStopPosition,
		[EnumMember]
		[Property(DisplayString = "Step size", Units = "mm", ValueType = typeof(double))]
		StepSize,
		/// <summary>
		/// The _s and _mm suffixes in these names repeat the unit given in the attribute.
		/// </summary>
		[EnumMember]
		[Property(DisplayString = "Timeout at maximum speed", Units = "s", ValueType = typeof(double))]
        TimeoutAtMaximumSpeed_s,
		[EnumMember]
		[Property(DisplayString = "Zero offset fom tilt point", FormatString="f3", Units = "mm", ValueType = typeof(double))]
		ZeroOffsetFromTiltPoint_mm,
        /// <summary>
        /// Both encoder keys take a nullable byte, so besides 0 to 255 they can hold no value.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Linear Encoder Gain", ValueType = typeof(byte?))]
        EncoderGain,
        [EnumMember]
        [Property(DisplayString = "Linear Encoder Error", ValueType = typeof(byte?))]
        EncoderError
    }
}
