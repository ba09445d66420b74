/*
 * Checks the spectrum helpers that turn channel data into plotted points, scale factors,
 * normalisation values, X-ray line markers and nearest-point look-ups. Private spectrum classes
 * feed fixed numbers in. There are fixed-width channels with one live time, WDS channels with
 * their own energy and live time, a synthesis variant of those, and a scan with no channel data.
 * The points helper always gets a smoothing strategy that leaves the counts as they are, so every
 * expected point follows from the raw counts, unit, draw style and bin size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using NORVOLOR.Mustang.Collections;
using NORVOLOR.Mustang.Controls.Spectrum;
using NORVOLOR.Mustang.Controls.Spectrum.Smoothing;
using NORVOLOR.Mustang.Data.Ed;
using NORVOLOR.Mustang.Data.Ed.Spectrum;
using NORVOLOR.Mustang.SpectrumAnalysis.Interfaces;
using NORVOLOR.Mustang.Wds.Synthesis;
using Xunit;

namespace NORVOLOR.Controls.Tests
{
    /// <summary>
    /// The logic under the spectrum display that runs without WPF: the plotted points of a
    /// spectrum (energy per channel, units, noise peak, WDS binning), the normalisation value,
    /// and the look-ups of peaks and X-ray lines.
    /// </summary>
    public class SpectrumLogicTests
    {
        [Fact]
        public void ChannelsArePlottedAsAHistogramInKevAndCountsPerSecondPerEv()
        {
            // Channel 0 centred on 0 eV, 10 eV wide, 2 s live time: 20 s·eV a channel.
            var spectrum = new FixedSpectrum(0, 10, 2, 4, 8, 2, 6);

            // The histogram style gives each channel a flat top from half a channel below its
            // centre to half above it. Channel 0 spans -0.005 to 0.005 keV at 4 / 20 = 0.2, and
            // the outline starts and ends at zero. The noise flag is off, so channel 0 is drawn.
            var points = SpectrumUtilities.GetSpectrumPoints(spectrum, NullSmoothingStrategy.Instance, SpectrumDrawStyle.Histogram,
                                                             false, 0.12, null, SpectrumUnit.CountsPerSecondPerEv, 1);

            var expected = new[]
            {
                new Point(-0.005, 0), new Point(-0.005, 0.2), new Point(0.005, 0.2), new Point(0.005, 0.4),
                new Point(0.015, 0.4), new Point(0.015, 0.1), new Point(0.025, 0.1), new Point(0.025, 0.3),
                new Point(0.035, 0.3), new Point(0.035, 0),
            };
            Assert.Equal(expected.Select(Round), points.Select(Round));
        }

        [Fact]
        public void CountsAreScaledByLiveTimeAndChannelWidthAsTheUnitAsks()
        {
            var spectrum = new FixedSpectrum(0, 10, 2, 1, 1);
            var withoutLiveTime = new FixedSpectrum(0, 10, 0, 1, 1);

            // The scale factor acts as a divisor: Counts gives 1, CountsPerSecond divides by the 2
            // s live time to give 2, and per eV adds the 10 eV width to give 20.
            Assert.Equal(1, SpectrumUtilities.GetScaleFactor(spectrum, SpectrumUnit.Counts));
            Assert.Equal(2, SpectrumUtilities.GetScaleFactor(spectrum, SpectrumUnit.CountsPerSecond));
            Assert.Equal(20, SpectrumUtilities.GetScaleFactor(spectrum, SpectrumUnit.CountsPerSecondPerEv));
            // A spectrum without live time counts as one second.
            Assert.Equal(10, SpectrumUtilities.GetScaleFactor(withoutLiveTime, SpectrumUnit.CountsPerSecondPerEv));
            // For a WDS scan the per-eV unit is not kept and the axis falls back to counts per
            // second.
            Assert.Equal(SpectrumUnit.CountsPerSecond, SpectrumUtilities.GetYAxisUnits(new WdsScan(), SpectrumUnit.CountsPerSecondPerEv));
        }

        [Fact]
        public void LinesArePlottedAtChannelCentresWithTheNoisePeakAndDataBelowTheCutoffLeftOut()
        {
            var spectrum = new FixedSpectrum(0, 10, 1, 5, 5, 5, 5);

            // With the noise flag on, channels at or below 0.012 keV (those at 0 and 0.01) are
            // drawn at -1 instead of their counts. The line style puts one point at each channel
            // centre and closes to zero at both ends.
            var noiseHidden = SpectrumUtilities.GetSpectrumPoints(spectrum, NullSmoothingStrategy.Instance, SpectrumDrawStyle.Line,
                                                                  true, 0.012, null, SpectrumUnit.Counts, 1);
            // With the noise flag off, the 0.025 keV cut-off alone marks the channels at 0, 0.01
            // and 0.02 with -1 and leaves only the one at 0.03 at 5.
            var cutOff = SpectrumUtilities.GetSpectrumPoints(spectrum, NullSmoothingStrategy.Instance, SpectrumDrawStyle.Line,
                                                             false, 0.012, 0.025, SpectrumUnit.Counts, 1);

            Assert.Equal(new[] { new Point(0, 0), new Point(0, -1), new Point(0.01, -1), new Point(0.02, 5), new Point(0.03, 5), new Point(0.03, 0) }.Select(Round),
                         noiseHidden.Select(Round));
            Assert.Equal(new double[] { 0, -1, -1, -1, 5, 0 }, cutOff.Select(p => p.Y));
        }

        [Fact]
        public void NothingIsPlottedForTooFewChannelsAndAnUnknownKindOfSpectrumIsRefused()
        {
            // A single channel gives nothing to plot and returns null, as a null spectrum does. A
            // scan of no known channel kind throws instead.
            Assert.Null(SpectrumUtilities.GetSpectrumPoints(new FixedSpectrum(0, 10, 1, 5), NullSmoothingStrategy.Instance,
                                                            SpectrumDrawStyle.Histogram, false, 0.12, null, SpectrumUnit.Counts, 1));
            Assert.Null(SpectrumUtilities.GetSpectrumPoints(null, NullSmoothingStrategy.Instance,
                                                            SpectrumDrawStyle.Histogram, false, 0.12, null, SpectrumUnit.Counts, 1));
            Assert.Throws<NotSupportedException>(() => SpectrumUtilities.GetSpectrumPoints(new WdsScan(), NullSmoothingStrategy.Instance,
                                                            SpectrumDrawStyle.Histogram, false, 0.12, null, SpectrumUnit.Counts, 1));
        }

        [Fact]
        public void WdsChannelsAreBinnedFromTheStartOfAScanAndFromTheEndOfASynthesis()
        {
            // Five 0.1 keV channels at 1.0 to 1.4 keV; counts shown per second of each bin's live time.
            var energies = new[] { 1.0, 1.1, 1.2, 1.3, 1.4 };
            var counts = new double[] { 10, 20, 30, 40, 50 };
            var liveTimes = new double[] { 1, 1, 2, 2, 5 };

            // With a bin size of 2, the scan groups its channels from the first and the synthesis
            // from the last. The leftover single channel therefore ends the scan and starts the
            // synthesis. Each bin shows its summed counts over its summed live time: {10, 20} / 2
            // = 15, {30, 40} / 4 = 17.5 and {50} / 5 = 10.
            var scan = SpectrumUtilities.GetSpectrumPoints(new VariableSpectrum(energies, counts, liveTimes), NullSmoothingStrategy.Instance,
                                                           SpectrumDrawStyle.Histogram, false, 0.12, null, SpectrumUnit.Counts, 2);
            var synthesis = SpectrumUtilities.GetSpectrumPoints(new SynthesisSpectrum(energies, counts, liveTimes), NullSmoothingStrategy.Instance,
                                                                SpectrumDrawStyle.Histogram, false, 0.12, null, SpectrumUnit.Counts, 2);

            // Bins {1.0, 1.1}, {1.2, 1.3}, {1.4}, each starting half a channel below its first.
            Assert.Equal(new[] { new Point(0.95, 0), new Point(0.95, 15), new Point(1.15, 15), new Point(1.15, 17.5), new Point(1.35, 17.5),
                                 new Point(1.35, 10), new Point(1.55, 10), new Point(1.55, 0) }.Select(Round),
                         scan.Select(Round));
            // Bins {1.0}, {1.1, 1.2}, {1.3, 1.4}.
            Assert.Equal(new[] { 0.95, 1.05, 1.25 }, synthesis.Skip(1).Where((p, i) => i % 2 == 0).Take(3).Select(p => Math.Round(p.X, 9)));
            Assert.Equal(new[] { 10, 50 / 3.0, 90 / 7.0 }.Select(v => Math.Round(v, 9)), synthesis.Skip(1).Where((p, i) => i % 2 == 0).Take(3).Select(p => Math.Round(p.Y, 9)));
        }

        [Fact]
        public void NormalisationValueIsTheAverageOverTheWindowKeptInsideTheSpectrum()
        {
            var spectrum = new FixedSpectrum(0, 10, 2, 4, 8, 2, 6);

            // 0.01 to 0.03 keV covers channels 1 to 3.
            Assert.Equal(16 / 3.0, SpectrumUtilities.GetFilteredValueAtEnergy(0.02, 0.02, spectrum, SpectrumUnit.Counts), 9);
            // The same three channels average 16/3, divided by the 2 s live time.
            Assert.Equal(8 / 3.0, SpectrumUtilities.GetFilteredValueAtEnergy(0.02, 0.02, spectrum, SpectrumUnit.CountsPerSecond), 9);
            // A window beyond the last channel reads the last channel; a zero width reads one channel.
            Assert.Equal(6, SpectrumUtilities.GetFilteredValueAtEnergy(10, 0.02, spectrum, SpectrumUnit.Counts), 9);
            Assert.Equal(8, SpectrumUtilities.GetFilteredValueAtEnergy(0.01, 0, spectrum, SpectrumUnit.Counts), 9);
            // A null spectrum yields 0 rather than an exception.
            Assert.Equal(0, SpectrumUtilities.GetFilteredValueAtEnergy(0.01, 0, null, SpectrumUnit.Counts));
            // For WDS channels, the window is cut to the scan's energy range; outside it there is no value.
            var wds = new VariableSpectrum(new[] { 1.0, 1.1, 1.2, 1.3, 1.4 }, new double[] { 10, 20, 30, 40, 50 }, new double[] { 1, 1, 1, 1, 1 });
            // A 0.1 window at 1.15 covers 1.1 and 1.2 and averages 20 and 30 to 25. A 0.2 window
            // at 1.4 would reach 1.5; it is cut to 1.3–1.4 and averages 40 and 50 to 45.
            Assert.Equal(25, SpectrumUtilities.GetFilteredValueAtEnergy(1.15, 0.1, wds, SpectrumUnit.Counts), 9);
            Assert.Equal(45, SpectrumUtilities.GetFilteredValueAtEnergy(1.4, 0.2, wds, SpectrumUnit.Counts), 9);
            Assert.Equal(0, SpectrumUtilities.GetFilteredValueAtEnergy(5, 0.2, wds, SpectrumUnit.Counts));
            // The averaging window: 4% of the energy below 5 keV, 0.2 keV above.
            Assert.Equal(0.08, SpectrumUtilities.GetAveragingWindowWidth(2), 9);
            Assert.Equal(0.2, SpectrumUtilities.GetAveragingWindowWidth(8), 9);
        }

        [Fact]
        public void AnElementsLinesAreMarkedAtTheirEnergiesWithTheirRelativeHeights()
        {
            var calculator = new EdXrayLineMarkerCalculator();

            // The markers are keyed by line group, so each element is expected to return one
            // marker per group.
            var iron = calculator.GetLineMarkers(26).ToDictionary(m => m.LineGroup);
            var beryllium = calculator.GetLineMarkers(4);
            var sodium = calculator.GetLineMarkers(11).ToDictionary(m => m.LineGroup);

            // Iron's groups come out in K-then-L order, with KA at full height and KB scaled to
            // 0.13. Beryllium has only KA, sodium's KB is 0.05, and element 79 ends with MA. An
            // atomic number one past the database's maximum gives no markers.
            Assert.Equal(new[] { XrayLineGroup.KA, XrayLineGroup.KB, XrayLineGroup.LA, XrayLineGroup.LB }, iron.Keys.ToArray());
            Assert.Equal(6.403, iron[XrayLineGroup.KA].Energy_keV);
            Assert.Equal(1, iron[XrayLineGroup.KA].RelativeHeight);
            Assert.Equal(0.13, iron[XrayLineGroup.KB].RelativeHeight);
            Assert.Equal(0.705, iron[XrayLineGroup.LA].Energy_keV);
            Assert.Equal(XrayLineGroup.KA, Assert.Single(beryllium).LineGroup);
            Assert.Equal(0.05, sodium[XrayLineGroup.KB].RelativeHeight);
            Assert.Equal(XrayLineGroup.MA, calculator.GetLineMarkers(79).Last().LineGroup);
            Assert.Empty(calculator.GetLineMarkers((short)(XrayDatabase.MaxAtomicNumber() + 1)));
            Assert.True(XrayDatabase.IsAlphaLine(XrayLineCode.La) && XrayDatabase.IsBetaLine(XrayLineCode.Kb) && !XrayDatabase.IsAlphaLine(XrayLineCode.Kb));
        }

        [Fact]
        public void ThePointClosestToAnEnergyIsFoundAmongTheCountedPoints()
        {
            var points = new[] { new Point(1, 0), new Point(2, 0), new Point(4, 0) };

            // Only the first count points are searched. 3.0 is halfway between 2 and 4 and picks
            // the lower index, 1. Energies beyond either end clamp to the first or last counted
            // point, so with a count of 2 the point at 4 is never chosen. A count of 0 makes the
            // look-up fail.
            Assert.Equal(1, Closest(points, 3, 2.9));
            Assert.Equal(2, Closest(points, 3, 3.1));
            Assert.Equal(1, Closest(points, 3, 3.0));
            Assert.Equal(0, Closest(points, 3, -5));
            Assert.Equal(2, Closest(points, 3, 10));
            Assert.Equal(1, Closest(points, 2, 10));
            Assert.False(SpectrumFunctions.TryGetIndexOfPointClosestToEnergy(points, 0, 1, out _));
        }

        /// <summary>
        /// Asserts the look-up succeeded before returning its index, so a failure shows as a failed
        /// Try rather than as a wrong index.
        /// </summary>
        private static int Closest(Point[] points, int count, double energy)
        {
            Assert.True(SpectrumFunctions.TryGetIndexOfPointClosestToEnergy(points, count, energy, out int index));
            return index;
        }

        /// <summary>
        /// Rounds to nine places so that energies built from sums and quotients of decimals compare
        /// equal despite binary rounding.
        /// </summary>
        private static Point Round(Point p) => new Point(Math.Round(p.X, 9), Math.Round(p.Y, 9));

        /// <summary>An energy-dispersive spectrum of fixed-width channels.</summary>
        private sealed class FixedSpectrum : ISpectrumViewData
        {
            /// <summary>
            /// Holds the caller's array as given. GetChannelData copies it into the output, which
            /// must hold at least NumberOfChannels values or CopyTo throws.
            /// </summary>
            private readonly double[] counts;

            public FixedSpectrum(double startChannelValue, double channelWidth, double liveTime, params double[] counts)
            {
                StartChannelValue = startChannelValue;
                ChannelWidth = channelWidth;
                LiveTime = liveTime;
                this.counts = counts;
            }

            /// <summary>
            /// Handlers are accepted and dropped, since this data never changes.
            /// </summary>
            public event EventHandler DataChanged { add { } remove { } }

            public ILockingList<IPeakLabel> PeakLabels => null;

            public double StartChannelValue { get; }

            public double ChannelWidth { get; }

            public int NumberOfChannels => counts.Length;

            public double LiveTime { get; }

            public void GetChannelData(double[] output) => counts.CopyTo(output, 0);
        }

        /// <summary>A WDS spectrum of channels with their own energy, width and live time.</summary>
        private class VariableSpectrum : IVariableChannelSpectrumViewData
        {
            private readonly double[] energies;
            private readonly double[] counts;
            private readonly double[] liveTimes;

            public VariableSpectrum(double[] energies, double[] counts, double[] liveTimes)
            {
                this.energies = energies;
                this.counts = counts;
                this.liveTimes = liveTimes;
            }

            public event EventHandler DataChanged { add { } remove { } }

            public ILockingList<IPeakLabel> PeakLabels => null;

            public int NumberOfChannels => counts.Length;

            public void GetChannelData(Point[] output)
            {
                for (int i = 0; i < counts.Length; i++)
                {
                    output[i] = new Point(energies[i], counts[i]);
                }
            }

            /// <summary>
            /// Every channel is 0.1 keV wide. The loop stops at the end of the data or of the
            /// output, whichever comes first.
            /// </summary>
            public void GetChannelWidthPerChannel_keV(double[] output, int startIndex = 0)
            {
                for (int i = 0; i + startIndex < counts.Length && i < output.Length; i++)
                {
                    output[i] = 0.1;
                }
            }

            /// <summary>
            /// Reads live times from startIndex onwards but writes them to the output from position
            /// 0.
            /// </summary>
            public void GetLiveTimesPerChannel_s(double[] output, int startIndex = 0)
            {
                for (int i = 0; i + startIndex < counts.Length && i < output.Length; i++)
                {
                    output[i] = liveTimes[i + startIndex];
                }
            }
        }

        /// <summary>
        /// Differs from VariableSpectrum only by the synthesis interface, which is what makes the
        /// points helper bin from the end.
        /// </summary>
        private sealed class SynthesisSpectrum : VariableSpectrum, IWdsSynthesisSpectrumViewData
        {
            public SynthesisSpectrum(double[] energies, double[] counts, double[] liveTimes)
                : base(energies, counts, liveTimes)
            {
            }
        }

        /// <summary>A WDS scan with no channel data of a known kind.</summary>
        private sealed class WdsScan : NORVOLOR.Mustang.Wds.Data.IWdsScan
        {
            /// <summary>
            /// Carries no channel data of either kind: GetSpectrumPoints throws for it, and
            /// GetYAxisUnits gives counts per second for it.
            /// </summary>
            public event EventHandler DataChanged { add { } remove { } }

            public ILockingList<IPeakLabel> PeakLabels => null;
        }
    }
}
