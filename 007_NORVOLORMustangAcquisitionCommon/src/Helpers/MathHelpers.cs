using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Helpers
{
    /// <summary>
    /// A set of math-helper methods.
    /// </summary>
    public static class MathHelpers
    {
        /// <summary>
        /// Method to decode a 32-bit value, using the provided fractional bit-mask
        /// </summary>
        /// <param name="value">value to be decoded</param>
        /// <param name="fractionalPartMask">fractionalPartMask</param>
        /// <returns>double fraction</returns>
        public static double Decode(this UInt32 value, UInt32 fractionalPartMask)
        {
            // The offset is the count of zero bits below the mask, so the masked field is shifted
            // down to start at bit 0 before its bits are read.
            int fractionalOffset = BitOperationHelpers.CountTrailingUnsetBits(fractionalPartMask);
            int fractionalPartWidth = BitOperationHelpers.SetBitCount(fractionalPartMask);
            UInt32 maskedValue = (value & fractionalPartMask) >> fractionalOffset;

            double fraction = 0;

            if (fractionalPartWidth > 0)
            {
                // Bits are consumed lowest first, halving after each add, so the highest mask bit
                // ends up weighted 1/2. Example: a 4-bit field 0b1010 gives 0.5 + 0.125 = 0.625.
                for (int i = 0; i < fractionalPartWidth; i++)
                {
                    if (0 != (maskedValue & 1))
                    {
                        fraction += 1;
                    }

                    maskedValue >>= 1;
                    fraction /= 2;
                }
            }

            // A mask of zero has width zero, and the result is then 0.
            return fraction;
        }

        /// <summary>
        /// Method to decode a 32-bit value, using the provided
        /// integer- and fractional bit-mask
        /// </summary>
        /// <param name="value">value to be decoded</param>
        /// <param name="integerPartMask">integerPartMask</param>
        /// <param name="fractionalPartMask">fractionalPartMask</param>
        /// <returns>double value</returns>
        public static double Decode(this UInt32 value, UInt32 integerPartMask, UInt32 fractionalPartMask)
        {
            // Each part is shifted down by its own offset, so the two masks need not be adjacent
            // or in any order.
            int integerOffset = BitOperationHelpers.CountTrailingUnsetBits(integerPartMask);
            int fractionalOffset = BitOperationHelpers.CountTrailingUnsetBits(fractionalPartMask);
            int fractionalPartWidth = BitOperationHelpers.SetBitCount(fractionalPartMask);

            UInt32 maskedIntegerValue = (value & integerPartMask) >> integerOffset;
            UInt32 maskedFractionalValue = (value & fractionalPartMask) >> fractionalOffset;

            double fraction = 0;

            if (fractionalPartWidth > 0)
            {
                for (int i = 0; i < fractionalPartWidth; i++)
                {
                    if (0 != (maskedFractionalValue & 1))
                    {
                        fraction += 1;
                    }

                    maskedFractionalValue >>= 1;
                    fraction /= 2;
                }
            }

            // Example: integer mask 0xFF00 and fraction mask 0x00FF with value 0x0380 give 3 +
            // 128/256 = 3.5.
            return maskedIntegerValue + fraction;
        }

        /// <summary>
        /// Method to convert a value from degrees to radians.
        /// </summary>
        /// <param name="angleDegrees">Angle in degrees</param>
        /// <returns>Angle in radians</returns>
        public static double ConvertDegreesToRadians(this double angleDegrees)
        {
            // Plain multiplication by pi/180, with no wrapping of the angle into any range.
            return (angleDegrees * System.Math.PI) / 180.0;
        }

        /// <summary>
        /// Method to convert a value from radians to degrees.
        /// </summary>
        /// <param name="angleRadians">Angle in radians</param>
        /// <returns>Angle in degrees</returns>
        public static double ConvertRadiansToDegrees(this double angleRadians)
        {
            return (angleRadians * 180.0) / System.Math.PI;
        }

        /// <summary>
        /// Method to encode a double value into a unsigned 32-bit
        /// </summary>
        /// <param name="value">unencoded value </param>
        /// <param name="integerPartMask">integerPartMask</param>
        /// <param name="fractionalPartMask">fractionalPartMask</param>
        /// <returns>encoded value</returns>
        public static UInt32 Encode(this double value, UInt32 integerPartMask, UInt32 fractionalPartMask)
        {
            // Offsets and width are found the same way as in Decode, so a value encoded and
            // decoded with the same masks round-trips to within one fraction step.
            int integerOffset = BitOperationHelpers.CountTrailingUnsetBits(integerPartMask);
            int fractionalOffset = BitOperationHelpers.CountTrailingUnsetBits(fractionalPartMask);
            int fractionalPartWidth = BitOperationHelpers.SetBitCount(fractionalPartMask);
            // The divisor is 2 to the power of the fraction width; an int holds it only for widths
            // up to 30.
            int divisor = (int)System.Math.Pow(2, fractionalPartWidth);

            // Math.Round uses banker's rounding here, so an exact half step goes to the even
            // neighbour. Example: 3.5 with an 8-bit fraction gives 896.
            long roundedValue = (long)System.Math.Round(value * divisor);
            // Integer bits above the integer mask's width are dropped by the AND, so an
            // out-of-range value wraps instead of saturating. Example: 896 / 256 = 3.
            UInt32 integerPart = (UInt32)(((UInt32)roundedValue / divisor) & (integerPartMask >> integerOffset));
            // Example: 896 % 256 = 128, so 3.5 with masks 0xFF00 and 0x00FF encodes to 0x0380.
            UInt32 fractionalPart = (UInt32)(roundedValue % divisor);
            return (integerPart << integerOffset) | (fractionalPart << fractionalOffset);
        }

        /// <summary>
        /// Checks if a double value is within a tolerance.
        /// </summary>
        /// <param name="value">value</param>
        /// <param name="other">other</param>
        /// <param name="tolerance">tolerance</param>
        /// <returns>True if it is within tolerance</returns>
        public static bool IsWIthinTolerance(this double value, double other, double tolerance)
        {
            // A negative tolerance is treated as its magnitude rather than making the check always
            // fail.
            if (tolerance < 0)
            {
                tolerance *= -1;
            }

            if (Math.Abs(value - other) <= tolerance)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Method to limit a given value to between the provided minimum
        /// and maximum, returning NaN for a NaN value.
        /// </summary>
        /// <param name="value">Value</param>
        /// <param name="minLimit">Minimum limit</param>
        /// <param name="maxLimit">Maximum limit</param>
        /// <returns>Limited value</returns>
        public static double LimitToRange(this double value, double minLimit, double maxLimit)
        {
            // Passes NaN as the NaN replacement, so a NaN input comes back as NaN.
            return LimitToRange(value, minLimit, maxLimit, Double.NaN);
        }

        /// <summary>
        /// Method to limit a given value to between the provided minimum
        /// and maximum.
        /// </summary>
        /// <param name="value">Value</param>
        /// <param name="minLimit">Minimum limit</param>
        /// <param name="maxLimit">Maximum limit</param>
        /// <param name="nanValue">Value to use when value is NaN</param>
        /// <returns>Limited value</returns>
        public static double LimitToRange(this double value, double minLimit, double maxLimit, double nanValue)
        {
            // NaN is handled first because both comparisons below are false for NaN and would let
            // it through unchanged.
            if (Double.IsNaN(value))
            {
                return nanValue;
            }

            // Infinities go straight to the matching limit.
            if (Double.IsPositiveInfinity(value))
            {
                return maxLimit;
            }

            if (Double.IsNegativeInfinity(value))
            {
                return minLimit;
            }

            // The minimum is applied before the maximum, so when minLimit > maxLimit the result is
            // always maxLimit.
            value = (value < minLimit) ? minLimit : value;
            value = (value > maxLimit) ? maxLimit : value;
            return value;
        }

        /// <summary>
        /// Swap two values by reference.
        /// </summary>
        /// <typeparam name="T">Type of the parameters.</typeparam>
        /// <param name="value1">Value one.</param>
        /// <param name="value2">Value two.</param>
        [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "0#", Justification = "Reviewed")]
        [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "1#", Justification = "Reviewed")]
        public static void Swap<T>(ref T value1, ref T value2)
        {
            var hold = value2;
            value2 = value1;
            value1 = hold;
        }

        /// <summary>
        /// Round and scale a value.
        /// </summary>
        /// <typeparam name="T">Type of the result required.</typeparam>
        /// <param name="value">The value to be rounded and scaled.</param>
        /// <param name="roundingFactor">The factor to round by.</param>
        /// <param name="scalingFactor">The scaling factor to use.</param>
        /// <returns>The rounded and scaled value.</returns>
        public static T RoundAndScale<T>(double value, double roundingFactor, double scalingFactor)
            where T : System.IComparable<T>
        {
            // Rounds to the nearest multiple of roundingFactor, with halves away from zero, and
            // then scales. Example: 7.25 with factor 0.5 and scale 10 gives 75. A roundingFactor
            // of zero yields NaN or infinity.
            double result = (System.Math.Round(value / roundingFactor, MidpointRounding.AwayFromZero) * roundingFactor * scalingFactor);
            // ChangeType to an integral T rounds the double again and throws OverflowException
            // when the result is out of T's range.
            return (T)Convert.ChangeType(result, typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Round and scale a value with a minimum value.
        /// </summary>
        /// <typeparam name="T">Type of the result required.</typeparam>
        /// <param name="value">The value to be rounded and scaled.</param>
        /// <param name="roundingFactor">The factor to round by.</param>
        /// <param name="scalingFactor">The scaling factor to use.</param>
        /// <param name="minimumValue">Minimum value permitted for result.</param>
        /// <returns>The rounded and scaled value.</returns>
        public static T RoundAndScale<T>(double value, double roundingFactor, double scalingFactor, T minimumValue)
            where T : System.IComparable<T>
        {
            T result = RoundAndScale<T>(value, roundingFactor, scalingFactor);

            // The minimum is applied after conversion to T, so it is compared in T's units, after
            // scaling.
            if (result.CompareTo(minimumValue) < 0)
            {
                result = minimumValue;
            }

            return result;
        }

        /// <summary>
        /// Round and scale a value with a minimum and a maximum value.
        /// </summary>
        /// <typeparam name="T">Type of the result required.</typeparam>
        /// <param name="value">The value to be rounded and scaled.</param>
        /// <param name="roundingFactor">The factor to round by.</param>
        /// <param name="scalingFactor">The scaling factor to use.</param>
        /// <param name="minimumValue">Minimum value permitted for result.</param>
        /// <param name="maximumValue">Maximum value permitted for result.</param>
        /// <returns>The rounded and scaled value.</returns>
        public static T RoundAndScale<T>(double value, double roundingFactor, double scalingFactor, T minimumValue, T maximumValue)
            where T : System.IComparable<T>
        {
            // The minimum is applied first and the maximum last, so the maximum wins when the two
            // limits cross.
            T result = RoundAndScale<T>(value, roundingFactor, scalingFactor, minimumValue);

            if (result.CompareTo(maximumValue) > 0)
            {
                result = maximumValue;
            }

            return result;
        }
    }
}
