using System;

namespace NORVOLOR.Mustang.Controls.ThirdParty.ScePhoto.Controls
{
    /// <summary>
    /// Comparisons of doubles that treat values within a small relative tolerance as equal.
    /// </summary>
    internal static class DoubleUtilities
    {
        private const double Epsilon = 2.2204460492503131e-016;

        /// <summary>True when the values are equal within the tolerance.</summary>
        public static bool AreClose(double value1, double value2)
        {
            if (value1 == value2)
            {
                return true;
            }
            var tolerance = (Math.Abs(value1) + Math.Abs(value2) + 10.0) * Epsilon;
            var delta = value1 - value2;
            return -tolerance < delta && tolerance > delta;
        }

        /// <summary>True when value1 is less than value2 or close to it.</summary>
        public static bool LessThanOrClose(double value1, double value2) => value1 < value2 || AreClose(value1, value2);

        /// <summary>True when value1 is greater than value2 or close to it.</summary>
        public static bool GreaterThanOrClose(double value1, double value2) => value1 > value2 || AreClose(value1, value2);
    }
}
