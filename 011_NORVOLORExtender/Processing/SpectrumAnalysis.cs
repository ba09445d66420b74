using System;
using System.Collections.Generic;
using System.Linq;
using NORVOLOR.Extender.Data.Ed;

namespace NORVOLOR.Extender.Processing
{
    /// <summary>
    /// The arithmetic of spectrum processing: the detector's resolution, a top-hat filter that
    /// removes the slowly varying background, peak search, line windows and a filtered least
    /// squares fit of element line profiles.
    /// </summary>
    internal static class SpectrumAnalysis
    {
        /// <summary>The energy of a silicon detector's escape peaks below their parent line, in keV.</summary>
        public const double EscapeEnergy = 1.74;

        /// <summary>
        /// Gets the detector's peak width (FWHM) in keV at an energy in keV: electronic noise of
        /// 51 eV and the statistics of charge creation in silicon (130 eV at Mn Ka).
        /// </summary>
        public static double Fwhm(double energy)
        {
            return Math.Sqrt((51 * 51) + (2.42 * Math.Max(0, energy) * 1000)) / 1000;
        }

        /// <summary>
        /// Gets a spectrum of this API, or throws.
        /// </summary>
        public static EdSpectrum Require(IEdSpectrum spectrum)
        {
            if (spectrum == null)
            {
                throw new ArgumentNullException(nameof(spectrum));
            }

            var edSpectrum = spectrum as EdSpectrum;
            if (edSpectrum == null)
            {
                throw new ArgumentException("The spectrum was not made by this API.", nameof(spectrum));
            }

            return edSpectrum;
        }

        /// <summary>Gets a channel's energy in keV.</summary>
        public static double Energy(EdSpectrum spectrum, double channel)
        {
            return spectrum.ZeroChannelValue + (channel * spectrum.ChannelWidth);
        }

        /// <summary>Gets the channel of an energy in keV.</summary>
        public static double Channel(EdSpectrum spectrum, double energy)
        {
            return (energy - spectrum.ZeroChannelValue) / spectrum.ChannelWidth;
        }

        /// <summary>Gets the highest energy of a spectrum in keV.</summary>
        public static double MaximumEnergy(EdSpectrum spectrum)
        {
            return Energy(spectrum, spectrum.NumberOfChannels - 1);
        }

        /// <summary>
        /// Filters counts with a top-hat filter as wide as a peak: the mean over the peak's width
        /// less the mean of the half widths either side. A straight background filters to zero.
        /// </summary>
        /// <param name="spectrum">The spectrum giving the energy scale.</param>
        /// <param name="counts">The counts (or a line profile) per channel.</param>
        /// <param name="variance">Receives the variance of each filtered value, counts being Poisson.</param>
        /// <returns>The filtered values.</returns>
        public static double[] TopHat(EdSpectrum spectrum, double[] counts, out double[] variance)
        {
            var filtered = new double[counts.Length];
            variance = new double[counts.Length];
            for (int c = 0; c < counts.Length; c++)
            {
                filtered[c] = TopHatAt(spectrum, counts, c, out variance[c]);
            }

            return filtered;
        }

        /// <summary>
        /// Filters counts at one channel (see <see cref="TopHat"/>); 0, with variance 0, where
        /// the filter does not fit in the spectrum.
        /// </summary>
        public static double TopHatAt(EdSpectrum spectrum, double[] counts, int c, out double variance)
        {
            variance = 0;
            int half = Math.Max(1, (int)Math.Round(Fwhm(Energy(spectrum, c)) / spectrum.ChannelWidth / 2));
            int side = half;
            if (c - half - side < 0 || c + half + side >= counts.Length)
            {
                return 0;
            }

            double centreWeight = 1.0 / ((2 * half) + 1);
            double sideWeight = 1.0 / (2 * side);
            double value = 0;
            for (int i = -half - side; i <= half + side; i++)
            {
                double w = Math.Abs(i) <= half ? centreWeight : -sideWeight;
                value += w * counts[c + i];
                variance += w * w * Math.Max(counts[c + i], 1);
            }

            return value;
        }

        /// <summary>
        /// Finds the peaks that stand out of the filtered spectrum by more than a significance.
        /// </summary>
        /// <returns>Each peak's energy (keV) and significance (filtered value over its sigma).</returns>
        public static List<KeyValuePair<double, double>> FindPeaks(EdSpectrum spectrum, double[] counts, double significance)
        {
            double[] variance;
            double[] filtered = TopHat(spectrum, counts, out variance);
            var ratio = filtered.Select((f, c) => variance[c] > 0 ? f / Math.Sqrt(variance[c]) : 0).ToArray();
            var peaks = new List<KeyValuePair<double, double>>();
            for (int c = 1; c < counts.Length - 1; c++)
            {
                double energy = Energy(spectrum, c);
                int reach = Math.Max(1, (int)Math.Round(Fwhm(energy) / spectrum.ChannelWidth / 2));
                if (ratio[c] < significance || energy < 0.1)
                {
                    continue;
                }

                bool isMaximum = true;
                for (int i = Math.Max(0, c - reach); i <= Math.Min(counts.Length - 1, c + reach) && isMaximum; i++)
                {
                    isMaximum = ratio[i] < ratio[c] || (ratio[i] == ratio[c] && i >= c);
                }

                if (isMaximum)
                {
                    peaks.Add(new KeyValuePair<double, double>(Vertex(spectrum, filtered, c), ratio[c]));
                }
            }

            return peaks.OrderByDescending(p => p.Value).ToList();
        }

        /// <summary>
        /// Finds the highest point of the filtered spectrum within a reach of an energy, where a
        /// line's peak lies when the energy scale has drifted.
        /// </summary>
        public static double Locate(EdSpectrum spectrum, double[] counts, double energy, double reach)
        {
            int low = Math.Max(0, (int)Math.Round(Channel(spectrum, energy - reach)));
            int high = Math.Min(counts.Length - 1, (int)Math.Round(Channel(spectrum, energy + reach)));
            double best = 0;
            for (int c = low; c <= high; c++)
            {
                double variance;
                double filtered = TopHatAt(spectrum, counts, c, out variance);
                if (filtered > best)
                {
                    best = filtered;
                    energy = Energy(spectrum, c);
                }
            }

            return energy;
        }

        /// <summary>
        /// Measures a peak in a window of one FWHM either side of its highest point within two
        /// FWHM of an energy: its counts over a
        /// straight background drawn between the means of the half FWHM beyond the window's
        /// edges, the background's counts, and the net counts' centroid and FWHM (from their
        /// second moment).
        /// </summary>
        public static PeakMeasurement MeasurePeak(EdSpectrum spectrum, double[] counts, double energy)
        {
            double fwhm = Fwhm(energy);
            energy = Locate(spectrum, counts, energy, 2 * fwhm);
            int low = (int)Math.Round(Channel(spectrum, energy - fwhm));
            int high = (int)Math.Round(Channel(spectrum, energy + fwhm));
            int side = Math.Max(1, (int)Math.Round(fwhm / 2 / spectrum.ChannelWidth));
            if (low - side < 0 || high + side >= counts.Length)
            {
                throw new InvalidOperationException($"The line at {energy:F3} keV lies outside the spectrum.");
            }

            double lowBackground = Enumerable.Range(low - side, side).Average(c => counts[c]);
            double highBackground = Enumerable.Range(high + 1, side).Average(c => counts[c]);
            double net = 0, background = 0, first = 0, second = 0;
            for (int c = low; c <= high; c++)
            {
                double b = lowBackground + ((highBackground - lowBackground) * (c - low + 0.5) / (high - low + 1));
                double n = counts[c] - b;
                double e = Energy(spectrum, c);
                background += b;
                net += n;
                first += n * e;
                second += n * e * e;
            }

            var result = new PeakMeasurement { NetCounts = net, BackgroundCounts = background, LowBackground = lowBackground * (high - low + 1), HighBackground = highBackground * (high - low + 1) };
            if (net > 0)
            {
                result.Centre = first / net;
                result.Fwhm = 2.3548 * Math.Sqrt(Math.Max(0, (second / net) - (result.Centre * result.Centre)));
            }

            return result;
        }

        /// <summary>
        /// Fits line series profiles to the filtered spectrum by weighted least squares.
        /// </summary>
        /// <param name="spectrum">The spectrum giving the energy scale.</param>
        /// <param name="counts">The counts per channel.</param>
        /// <param name="series">The series fitted, each a list of lines, its main line first.</param>
        /// <returns>Each series' main-line counts, their sigmas and the fit's reduced chi-square.</returns>
        public static FitResult Fit(EdSpectrum spectrum, double[] counts, IList<IReadOnlyList<XrayLine>> series)
        {
            return new LineFit(spectrum, series).Fit(counts);
        }

        /// <summary>
        /// Gets the counts per channel of a series whose main line has one count: a Gaussian of
        /// the detector's width per line.
        /// </summary>
        public static double[] Profile(EdSpectrum spectrum, IReadOnlyList<XrayLine> lines)
        {
            var profile = new double[spectrum.NumberOfChannels];
            foreach (XrayLine line in lines)
            {
                double sigma = Fwhm(line.Energy) / 2.3548;
                int centre = (int)Math.Round(Channel(spectrum, line.Energy));
                int reach = (int)Math.Ceiling(4 * sigma / spectrum.ChannelWidth);
                for (int c = Math.Max(0, centre - reach); c <= Math.Min(profile.Length - 1, centre + reach); c++)
                {
                    double d = Energy(spectrum, c) - line.Energy;
                    profile[c] += line.Weight * spectrum.ChannelWidth / (sigma * Math.Sqrt(2 * Math.PI)) * Math.Exp(-d * d / (2 * sigma * sigma));
                }
            }

            return profile;
        }

        private static double Vertex(EdSpectrum spectrum, double[] filtered, int c)
        {
            double curvature = filtered[c - 1] - (2 * filtered[c]) + filtered[c + 1];
            double offset = curvature < 0 ? 0.5 * (filtered[c - 1] - filtered[c + 1]) / curvature : 0;
            return Energy(spectrum, c + Math.Max(-0.5, Math.Min(0.5, offset)));
        }
    }

    /// <summary>
    /// A filtered least squares fit of line series profiles, made once for spectra of one energy
    /// scale: each series' profile is filtered like the spectrum, and the filtered counts are
    /// fitted as their sum, weighted by the filtered counts' variance.
    /// </summary>
    internal sealed class LineFit
    {
        private readonly EdSpectrum scale;
        private readonly double[][] references;
        private readonly int[] channels;

        public LineFit(EdSpectrum scale, IList<IReadOnlyList<XrayLine>> series)
        {
            this.scale = scale;
            references = series.Select(s =>
            {
                double[] variance;
                return SpectrumAnalysis.TopHat(scale, SpectrumAnalysis.Profile(scale, s), out variance);
            }).ToArray();
            channels = Enumerable.Range(0, scale.NumberOfChannels).Where(c => references.Any(r => Math.Abs(r[c]) > 1e-4)).ToArray();
        }

        /// <summary>
        /// Fits counts.
        /// </summary>
        /// <returns>Each series' main-line counts, their sigmas and the fit's reduced chi-square.</returns>
        public FitResult Fit(double[] counts)
        {
            int n = references.Length;
            var result = new FitResult { Counts = new double[n], Sigmas = new double[n] };
            if (n == 0)
            {
                return result;
            }

            var a = new double[n, n];
            var b = new double[n];
            var filtered = new double[channels.Length];
            var variance = new double[channels.Length];
            for (int k = 0; k < channels.Length; k++)
            {
                int c = channels[k];
                filtered[k] = SpectrumAnalysis.TopHatAt(scale, counts, c, out variance[k]);
                if (variance[k] <= 0)
                {
                    continue;
                }

                for (int i = 0; i < n; i++)
                {
                    b[i] += references[i][c] * filtered[k] / variance[k];
                    for (int j = 0; j < n; j++)
                    {
                        a[i, j] += references[i][c] * references[j][c] / variance[k];
                    }
                }
            }

            for (int i = 0; i < n; i++)
            {
                if (a[i, i] <= 0)
                {
                    a[i, i] = 1;
                }
            }

            result.Counts = Solve(a, b);
            for (int i = 0; i < n; i++)
            {
                var unit = new double[n];
                unit[i] = 1;
                result.Sigmas[i] = Math.Sqrt(Math.Max(0, Solve(a, unit)[i]));
            }

            double chiSquare = 0;
            int points = 0;
            for (int k = 0; k < channels.Length; k++)
            {
                if (variance[k] > 0)
                {
                    double residual = filtered[k] - Enumerable.Range(0, n).Sum(i => result.Counts[i] * references[i][channels[k]]);
                    chiSquare += residual * residual / variance[k];
                    points++;
                }
            }

            result.ReducedChiSquare = points > n ? chiSquare / (points - n) : 0;
            return result;
        }

        private static double[] Solve(double[,] matrix, double[] vector)
        {
            int n = vector.Length;
            var a = (double[,])matrix.Clone();
            var x = (double[])vector.Clone();
            for (int col = 0; col < n; col++)
            {
                int pivot = Enumerable.Range(col, n - col).OrderByDescending(r => Math.Abs(a[r, col])).First();
                for (int k = 0; k < n; k++)
                {
                    double t = a[col, k];
                    a[col, k] = a[pivot, k];
                    a[pivot, k] = t;
                }

                double tx = x[col];
                x[col] = x[pivot];
                x[pivot] = tx;
                for (int r = 0; r < n; r++)
                {
                    if (r != col && a[col, col] != 0)
                    {
                        double f = a[r, col] / a[col, col];
                        for (int k = col; k < n; k++)
                        {
                            a[r, k] -= f * a[col, k];
                        }

                        x[r] -= f * x[col];
                    }
                }
            }

            for (int r = 0; r < n; r++)
            {
                x[r] = a[r, r] != 0 ? x[r] / a[r, r] : 0;
            }

            return x;
        }
    }

    /// <summary>
    /// A peak measured over a straight background.
    /// </summary>
    internal sealed class PeakMeasurement
    {
        public double NetCounts { get; set; }

        public double BackgroundCounts { get; set; }

        public double LowBackground { get; set; }

        public double HighBackground { get; set; }

        public double Centre { get; set; }

        public double Fwhm { get; set; }
    }

    /// <summary>
    /// The result of a filtered least squares fit.
    /// </summary>
    internal sealed class FitResult
    {
        public double[] Counts { get; set; }

        public double[] Sigmas { get; set; }

        public double ReducedChiSquare { get; set; }
    }
}
