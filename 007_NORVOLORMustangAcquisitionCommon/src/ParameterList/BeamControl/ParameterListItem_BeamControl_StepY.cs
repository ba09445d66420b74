using NORVOLOR.Mustang.Acquisition.CommonData.Saturn;
using System;


namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ParameterList.BeamControl
{
    /// <summary>
    /// Step size is stored as a fixed-point value: the upper 11 bits hold whole DAC steps and the
    /// low 5 bits hold thirty-seconds of a step.
    /// </summary>
    public sealed class ParameterListItem_BeamControl_StepY : ParameterListItem
    {
        #region Members

        /// <summary>
        /// 0x80 encodes 4 whole DAC steps with no fraction (0x80 / 32 = 4).
        /// </summary>
        private const UInt16 DefaultValue = 0x80;

        /// <summary>
        /// Largest value the 16-bit fixed-point word can hold: 2047 + 31/32 = 2047.96875; this
        /// bound is slightly above it, so inputs just past that top value still pass the check.
        /// </summary>
        private const double MaxStepSizeNormalize = 2047.9840625;

        #endregion

        #region Constructors

        /// <summary>
        /// Create a StepY with the default value, for use when asking the UC what its StepY is.
        /// </summary>
        public ParameterListItem_BeamControl_StepY()
            : base((Enum)ParameterId_BeamControl.StepY, DefaultValue)
        {

        }

        /// <summary>
        /// Create a StepY with a supplied value, for use when parsing a UC response.
        /// </summary>
        /// <param name="value">The desired value.</param>
        public ParameterListItem_BeamControl_StepY(UInt32 value)
            : base((Enum)ParameterId_BeamControl.StepY, GetDataValue(value))
        {
        }

        /// <summary>
        /// Create a StepY with a supplied combination of DAC steps and fraction part.
        /// </summary>
        /// <param name="dacSteps">The integer component of the step size (in the native format of the E-1000)</param>
        /// <param name="fraction">The fractional part of the step size, in thirty-seconds of a dac step.</param>
        public ParameterListItem_BeamControl_StepY(UInt16 dacSteps, UInt16 fraction)
            : base((Enum)ParameterId_BeamControl.StepY)
        {
            // 2047 is the largest value that fits in the 11 integer bits; a larger value would
            // shift past the top of the 16-bit word.
            if (dacSteps > 2047) // from the E-1000 ICD
            {
                throw new ArgumentException(string.Format(
                    "StepY dacSteps value should be in the interval 0..2047, requested: {0}", dacSteps), nameof(dacSteps));
            }

            if (fraction > 31) // from the E-1000 ICD
            {
                throw new ArgumentException(string.Format(
                    "StepY fraction value should be in the interval 0..31, requested: {0}", fraction), nameof(fraction));
            }

            // Example: dacSteps 3, fraction 8 gives (3 << 5) | 8 = 104, which is 3.25 steps.
            int value = ((dacSteps << 5) | fraction);
            SetDataValue((UInt16)value);
        }

        /// <summary>
        /// Create a StepY with a supplied step size, in the interval 0.0 to MaxStepSizeNormalize.
        /// </summary>
        /// <param name="stepSize">The step size.</param>
        public ParameterListItem_BeamControl_StepY(double stepSize)
            : base((Enum)ParameterId_BeamControl.StepY)
        {
            // Negative values are rejected because the cast to UInt16 below cannot represent them.
            if (stepSize > MaxStepSizeNormalize || stepSize < 0.0)
            {
                throw new ArgumentException(string.Format("Value outside the valid interval: {0}", stepSize), nameof(stepSize));
            }

            // Multiplying by 32 converts steps to thirty-seconds. Example: 3.25 * 32 = 104.
            // Math.Round uses banker's rounding, so exact halves go to the even value.
            UInt16 dataValue = (UInt16)Math.Round(stepSize * 0x20);
            SetDataValue(dataValue);
        }

        #endregion

        #region Properties

        private UInt16 DacStepSize
        {
            get
            {
                // Dividing by 32 drops the 5 fraction bits, so this yields the same number as
                // IntegerPart for any 16-bit value.
                return (UInt16)(Data / 0x20);
            }
        }

        private UInt16 FractionPart
        {
            get
            {
                return (UInt16)(Data & 0x1F);
            }
        }

        private UInt16 IntegerPart
        {
            get
            {
                // The 0x07FF mask keeps 11 bits, matching the 0..2047 range accepted by the
                // constructor.
                return (UInt16)((Data >> 5) & 0x07FF);
            }
        }

        #endregion
        #region Methods

        /// <summary>
        /// Get a string representation of this object.
        /// </summary>
        /// <returns>A string representation of this object.</returns>
        public override string ToString()
        {
            return string.Format("Beam control step (Y), dac step size: {0}, int: {1}, frac: {2} ({3})", DacStepSize, IntegerPart, FractionPart, ToStringSimple());
        }

        #endregion
    }
}
