using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl
{
    /// <summary>
    /// Class  relates step sizes (motion of multiple steps) to the two-byte pattern expected by the Yeti.
    /// </summary>
    [DataContract(Name = "StepSizeEncoding", Namespace = "http://scanlab.example/saturn/common/beamcontrol")]
    public class StepSizeEncoding
    {
        /// <summary>
        /// Class constructor.
        /// </summary>
        public StepSizeEncoding(double minmum,
            double maximum,
            uint encodingMask_IntegerPart,
            uint encodingMask_FractionalPart)
        {
            // No check is made that Minimum is below Maximum; values are stored as given.
            Minimum = minmum;
            Maximum = maximum;
            // The masks are stored unchanged; this class applies no encoding itself, so callers
            // combine them with step values.
            EncodingMask_IntegerPart = encodingMask_IntegerPart;
            EncodingMask_FractionalPart = encodingMask_FractionalPart;
        }

        /// <summary>
        /// Gets the masking parameter associated with encoding the fractional part of a step size.
        /// </summary>
        [DataMember]
        public uint EncodingMask_FractionalPart
        {
            // Set by the constructor; data contract deserialization uses the
            // private setter.
            get; private set;
        }

        /// <summary>
        /// Gets the masking parameter associated with encoding the integer part of a step size.
        /// </summary>
        [DataMember]
        public uint EncodingMask_IntegerPart
        {
            get; private set;
        }

        /// <summary>
        /// Gets the maximum in step size (number of steps) for this distance segment.
        /// </summary>
        [DataMember]
        public double Maximum
        {
            get; private set;
        }

        /// <summary>
        /// Gets the minimum in step size (number of steps) for this distance segment.
        /// </summary>
        [DataMember]
        public double Minimum
        {
            get; private set;
        }
    }
}
