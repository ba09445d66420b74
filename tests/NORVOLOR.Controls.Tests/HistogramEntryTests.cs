using System;
using NORVOLOR.Mustang.Controls;
using Xunit;

namespace NORVOLOR.Controls.Tests
{
    /// <summary>
    /// Binning a histogram: each bin counts its values and sums them, and the sum can be normalised.
    /// </summary>
    public class HistogramEntryTests
    {
        [Fact]
        public void BinCountsAndSumsItsValuesAndNormalisesTheSum()
        {
            var bin = new HistogramEntry(0, 10);
            bin.AddValue(2);
            bin.AddValue(4);

            bin.Normalize(3);

            Assert.Equal(2, bin.Count);
            Assert.Equal(2, bin.BinValue);
        }

        [Fact]
        public void NormalisingByZeroThrowsAndByANegativeNumberLeavesTheSum()
        {
            var bin = new HistogramEntry(0, 10);
            bin.AddValue(6);

            Assert.Throws<ArgumentException>(() => bin.Normalize(0));
            bin.Normalize(-2);

            Assert.Equal(6, bin.BinValue);
        }
    }
}
