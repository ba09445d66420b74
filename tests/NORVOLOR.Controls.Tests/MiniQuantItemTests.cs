/*
 * Checks a mini-quant table row by setting its inputs directly and reading its computed text and
 * its statistics flag.
 */
using System.Globalization;
using System.Threading;
using NORVOLOR.Mustang.Controls.MiniQuant;
using Xunit;

namespace NORVOLOR.Controls.Tests
{
    /// <summary>
    /// The mini-quant table: each element's results are shown by column (spectrum, compare,
    /// match), and elements with poor counting statistics are flagged.
    /// </summary>
    public class MiniQuantItemTests
    {
        [Fact]
        public void ResultColumnsShowOneDecimalOrTwoInHighPrecisionAndBlankForMissingValues()
        {
            // The culture is switched to invariant so the expected texts use a dot as the decimal
            // mark. The finally block restores it so later tests on this thread see the original
            // culture.
            var previous = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                // Result index 0 feeds the spectrum column, index 1 the compare column and index 2
                // the match column. Both NaN and a missing index give an empty text, and 0.26 is
                // shown as 0.3 with one decimal.
                var item = new MiniQuantItem { ResultPercents = new[] { 12.345, double.NaN }, Sigmas = new[] { 0.26 } };

                Assert.Equal("12.3", item.ResultPercentText);
                Assert.Equal("0.3", item.SigmaText);
                Assert.Equal(string.Empty, item.CompareResultPercentText);
                Assert.Equal(string.Empty, item.CompareSigmaText);
                Assert.Equal(string.Empty, item.MatchResultText);

                var precise = new MiniQuantItem { ShowHighPrecision = true, ResultPercents = new[] { 12.345, 1.5, 99.0 } };
                Assert.Equal("99.00", precise.MatchResultText);
                Assert.Equal("1.50", precise.CompareResultPercentText);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = previous;
            }
        }

        [Fact]
        public void StatisticsArePoorWhenTheAreaIsBelowTenSigmasExceptForCombinedElements()
        {
            // Ten sigmas of 6 make 60, above the area of 50, so the row is poor. With a sigma of 5
            // it is exactly 50 and not poor, so the comparison is strictly below.
            var item = new MiniQuantItem { Area = 50, AreaSigma = 6 };
            Assert.True(item.HasPoorStatistics);

            item.AreaSigma = 5;
            Assert.False(item.HasPoorStatistics);

            item.AreaSigma = 6;
            item.IsCombinedElement = true;
            Assert.False(item.HasPoorStatistics);
        }
    }
}
