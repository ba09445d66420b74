/*
 * Tests for SmoothingUtilities.SmoothData, which smooths a channel array in place. A single peak
 * is spread evenly over neighbouring channels and keeps its total, and a flat spectrum stays flat.
 * A peak high in the spectrum spreads wider once the third argument is non-zero. A null width
 * leaves the data untouched.
 */
using System.Linq;
using NORVOLOR.Mustang.Controls.Spectrum.Smoothing;
using Xunit;

namespace NORVOLOR.Controls.Tests
{
    /// <summary>
    /// Smoothing a spectrum: each channel becomes the average over the detector's resolution
    /// width at its energy, in channels.
    /// </summary>
    public class SpectrumSmoothingTests
    {
        [Fact]
        public void PeakIsSpreadOverTheResolutionWidthAndAFlatSpectrumStaysFlat()
        {
            // A 30 eV strobe width over 10 eV channels, with no widening, averages three channels.
            var spectrum = new double[101];
            // One peak of 90 counts in channel 50 sits between empty channels, so the spread is
            // easy to check.
            spectrum[50] = 90;
            SmoothingUtilities.SmoothData(spectrum, 30, 0, 0, 10);

            // Channels 48 to 52: the 90 counts become 30 in each of 49, 50 and 51, with 48 and 52
            // still empty. Rounding to nine digits absorbs floating-point error in the averages.
            Assert.Equal(new[] { 0.0, 30, 30, 30, 0 }, spectrum.Skip(48).Take(5).Select(v => System.Math.Round(v, 9)));
            // Averaging moves counts between channels without creating or losing any, so the total
            // stays 90.
            Assert.Equal(90, spectrum.Sum(), 9);

            var flat = Enumerable.Repeat(7.0, 100).ToArray();
            // Whatever the width, an average of equal values is the same value, so every channel
            // stays at 7.
            SmoothingUtilities.SmoothData(flat, 45, 2000, 100, 10);
            Assert.All(flat, v => Assert.Equal(7.0, v, 9));
        }

        [Fact]
        public void PeakAtHigherEnergyIsSpreadWiderWhenTheDetectorWidensWithEnergy()
        {
            var low = new double[1000];
            var high = new double[1000];
            low[100] = 100;
            high[900] = 100;

            SmoothingUtilities.SmoothData(low, 30, 2000, 0, 10);
            SmoothingUtilities.SmoothData(high, 30, 2000, 0, 10);

            Assert.True(high.Max() < low.Max());
            Assert.True(high.Count(v => v > 1e-6) > low.Count(v => v > 1e-6));
        }

        [Fact]
        public void WithoutTheDetectorsResolutionTheSpectrumIsLeftAsItIs()
        {
            var spectrum = new double[] { 1, 5, 1 };

            // The null second argument is the only difference from the other calls.
            SmoothingUtilities.SmoothData(spectrum, null, 2000, 0, 10);

            Assert.Equal(new double[] { 1, 5, 1 }, spectrum);
        }
    }
}
