using System;
using System.Globalization;

using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.PLTM;


namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.ParameterListItems
{
    /// <summary>
    /// Parameter indicating step Y.
    /// </summary>
    public sealed class StepY : ParameterListItem
    {
        /// <summary>
        /// Default values.
        /// </summary>
        private const ushort DefaultValue = 0x80;


        /// <summary>
        /// Maximum step size that can be normalized to use all 16 bits.
        /// </summary>
        private const double MaxStepSizeNormalize = 2047.9840625;

        /// <summary>
        /// Initializes a new instance of the <see cref="StepY"/> class.
        /// </summary>
        public StepY()
            : base(ParameterId_BeamControl.StepY, DefaultValue)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StepY"/> class.
        /// </summary>
        /// <param name="value">Data value;int part=11 msb,frac part=5 lsb [unit=Dac2StepSize].</param>
        public StepY(uint value)
            : base(ParameterId_BeamControl.StepY, GetDataValue(value))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StepY"/> class.
        /// Combines the int and frac parts. Uses 11+5 = 16 bits.
        /// </summary>
        /// <param name="dacSteps">Dac steps for Y.</param>
        /// <param name="fraction">Fraction part of Dac steps for Y.</param>
        public StepY(ushort dacSteps, ushort fraction)
            : base(ParameterId_BeamControl.StepY)
        {
            // Each bound matches its field width, so the packed result never exceeds 65535.
            if (dacSteps > 2047) throw new ArgumentException("Value should be in the interval 0..2047", "dacSteps");
            if (fraction > 31) throw new ArgumentException("Value should be in the interval 0..31", "fraction");
            // The integer part goes in the upper 11 bits and the fraction in the lower 5, e.g. 4
            // and 16 give 144.
            var tmpData = (dacSteps << 5) | fraction;
            // The cast does not truncate because both parts were range-checked above.
            SetDataValue((ushort)tmpData);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="StepY"/> class.
        /// </summary>
        /// <param name="stepSize">Normalized step size for Y in the interval 0..MaxStepSizeNormalize.</param>
        public StepY(double stepSize)
            : base(ParameterId_BeamControl.StepY)
        {
            // The upper bound times 32 is 65535.49, so after rounding every accepted value fits in
            // a ushort.
            if (stepSize > MaxStepSizeNormalize || stepSize < 0) throw new ArgumentException("Value outside the valid interval", "stepSize");
            // Scaling by 32 fills the 5 fraction bits, e.g. 2.25 becomes 72. Math.Round rounds
            // midpoints to even by default.
            var shortData = (ushort)Math.Round(stepSize * 32);
            SetDataValue(shortData);
        }

        /// <summary>
        /// Returns the raw value in plain text.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> containing the value of the current instance in plain text.
        /// </returns>
        public override string ToString()
        {
            // Data / 32.0 gives the decimal step. The masks split out the 11 integer bits and the
            // 5 fraction bits, e.g. 72 prints 2.25, int 2, frac 8.
            return string.Format(CultureInfo.InvariantCulture, "StepY, DacStep-size: {0}; int: {1}; frac: {2} ({3})", this.Data / 32.0, (this.Data >> 5) & 0x7FF, this.Data & 0x1F, this.ToStringSimple());
        }

    }
}
