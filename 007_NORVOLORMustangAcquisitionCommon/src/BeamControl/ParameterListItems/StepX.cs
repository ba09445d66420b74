using System;
using System.Globalization;

using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.PLTM;


namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.ParameterListItems
{
    /// <summary>
    /// Parameter indicating step X.
    /// </summary>
    public sealed class StepX : ParameterListItem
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
        /// Initializes a new instance of the <see cref="StepX"/> class.
        /// </summary>
        public StepX()
            : base(ParameterId_BeamControl.StepX, DefaultValue)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StepX"/> class.
        /// </summary>
        /// <param name="value">Data value;int part=11 msb,frac part=5 lsb [unit=Dac1StepSize].</param>
        public StepX(uint value)
            : base(ParameterId_BeamControl.StepX, GetDataValue(value))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StepX"/> class.
        /// Combines the int and frac parts. Uses 11+5 = 16 bits.
        /// </summary>
        /// <param name="dacSteps">Dac steps for X.</param>
        /// <param name="fraction">Fraction part of Dac steps for X.</param>
        public StepX(ushort dacSteps, ushort fraction)
            : base(ParameterId_BeamControl.StepX)
        {
            // Each bound matches its field width, so (2047 << 5) | 31 = 65535 is the largest
            // packed value and always fits in a ushort.
            if (dacSteps > 2047) throw new ArgumentException("StepX dacSteps value should be in the interval 0..2047, requested: " + dacSteps.ToString(CultureInfo.InvariantCulture), "dacSteps");
            if (fraction > 31) throw new ArgumentException("StepX fraction value should be in the interval 0..31, requested: " + fraction.ToString(CultureInfo.InvariantCulture), "fraction");
            // The shift promotes to int. Integer part goes in the upper 11 bits and fraction in
            // the lower 5, e.g. dacSteps 4, fraction 16 gives 144.
            var tmpData = (dacSteps << 5) | fraction;
            // The cast cannot truncate because both parts were range-checked above.
            SetDataValue((ushort)tmpData);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="StepX"/> class.
        /// </summary>
        /// <param name="stepSize">Normalized step size for X in the interval 0..MaxStepSizeNormalize.</param>
        public StepX(double stepSize)
            : base(ParameterId_BeamControl.StepX)
        {
            // The upper bound times 32 is 65535.49, which rounds to 65535, so any accepted value
            // fits in 16 bits after rounding.
            if (stepSize > MaxStepSizeNormalize || stepSize < 0) throw new ArgumentException("Value outside the valid interval", "stepSize");
            // Scaling by 32 moves the fraction into the 5 low bits. For example, 4.5 becomes 144.
            // Math.Round uses round-half-to-even by default, so 0.015625 * 32 = 0.5 becomes 0.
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
            // Data / 32.0 recovers the decimal step. The mask 0x7FF keeps the 11 integer bits and
            // 0x1F keeps the 5 fraction bits, e.g. 144 prints 4.5, int 4, frac 16.
            return string.Format(CultureInfo.InvariantCulture, "StepX, DacStep-size: {0}; int: {1}; frac: {2} ({3})", this.Data / 32.0, (this.Data >> 5) & 0x7FF, this.Data & 0x1F, this.ToStringSimple());
        }

    }
}
