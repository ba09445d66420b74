/*
 * Checks scale bar labels for SI units: prefix choice, sign, a maximum display value, squared
 * units and fixed precision. Every call passes the invariant culture so the decimal mark is a dot.
 */
using System.Globalization;
using NORVOLOR.Mustang.Controls.Utilities;
using Xunit;

namespace NORVOLOR.Controls.Tests
{
    /// <summary>
    /// Labelling a scale bar: lengths and areas are written with the SI prefix that suits them.
    /// </summary>
    public class SIUnitTests
    {
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        [Fact]
        public void LengthGetsTheLargestPrefixNotAboveItWithThreeSignificantDigits()
        {
            // 1234 m lies between 1e3 and 1e6, so km is used, and 1.234 cut to three significant
            // digits is 1.23. Zero gets no prefix but a space before the unit.
            Assert.Equal("1.23km", SIUnit.Metre.Format(1234, Invariant));
            Assert.Equal("25μm", SIUnit.Metre.Format(25e-6, Invariant));
            Assert.Equal("0 m", SIUnit.Metre.Format(0, Invariant));
        }

        [Fact]
        public void NegativeLengthGetsThePrefixOfItsSize()
        {
            Assert.Equal("-1.23km", SIUnit.Metre.Format(-1234, Invariant));
        }

        [Fact]
        public void LengthAboveTheMaximumDisplayValueMovesUpOnePrefix()
        {
            // 800 exceeds the maximum display value of 500, so the label moves from m to km and
            // shows 0.8.
            Assert.Equal("0.8km", SIUnit.Metre.Format(800, Invariant, 500));
        }

        [Fact]
        public void AreaMovesUpOnePrefixAboveTenThousand()
        {
            // 50000 m² is above ten thousand, so it is shown in km², where the factor is 1e6
            // rather than 1e3, giving 0.05.
            Assert.Equal("0.05km²", SIUnit.MetreSquared.Format(50000, Invariant));
        }

        [Fact]
        public void FixedPrecisionRoundsToTheGivenPlacesWithASpaceBeforeThePrefix()
        {
            Assert.Equal("1.235 km", new SIUnit("m").FormatWithDecimalPrecision(1234.6, Invariant, 3));
        }
    }
}
