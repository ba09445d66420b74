/*
 * Identifies elements, labels peaks, measures a line, draws and quantifies an ED spectrum, each
 * method first turning the interface into an EdSpectrum with SpectrumAnalysis.Require.
 * Identification and labelling both find peaks at the same significance and match them to element
 * lines within half the FWHM at that energy, but never less than 0.03. IdentifyElements stores its
 * result on the spectrum, and UpdatePeakLabels reads that result back when it is given no
 * elements, so identification should run first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using NORVOLOR.Extender.Data.Ed;
using NORVOLOR.Extender.Processing.Quant;

namespace NORVOLOR.Extender.Processing.Ed
{
    /// <summary>
    /// Processing of ED spectra.
    /// </summary>
    internal sealed class EdSpectrumProcessing : IEdSpectrumProcessing
    {
        /// <summary>
        /// How far, in sigmas, a peak must stand out of the filtered background.
        /// </summary>
        private const double PeakSignificance = 5;

        /// <inheritdoc />
        public IReadOnlyCollection<int> IdentifyElements(IEdSpectrum spectrum, IAutoIdSettings settings)
        {
            EdSpectrum edSpectrum = SpectrumAnalysis.Require(spectrum);
            double maximumEnergy = SpectrumAnalysis.MaximumEnergy(edSpectrum);
            var excluded = new HashSet<int>(settings.ExcludedElements);
            // Known elements seed the set, so they are in the result even without a peak, and
            // peaks their lines explain are skipped. The sorted set returns atomic numbers in
            // ascending order.
            var identified = new SortedSet<int>(settings.KnownElements);
            var counts = edSpectrum.GetChannelData().Select(c => (double)c).ToArray();
            foreach (var peak in SpectrumAnalysis.FindPeaks(edSpectrum, counts, PeakSignificance))
            {
                // With a FWHM of 0.13 the tolerance is 0.065; with a FWHM of 0.04 the half-width
                // of 0.02 is raised to the 0.03 floor.
                double tolerance = Math.Max(0.03, SpectrumAnalysis.Fwhm(peak.Key) / 2);
                // An element added at an earlier peak can explain later ones, so the order in
                // which FindPeaks yields peaks decides which elements are added.
                if (Explains(identified, peak.Key, tolerance, maximumEnergy))
                {
                    continue;
                }

                // Only the main line of each candidate's quantified series is compared. The
                // closest line within tolerance wins, and a tie goes to the lower atomic number
                // because OrderBy keeps the input order.
                var best = Enumerable.Range(1, ElementProperties.MaximumAtomicNumber)
                    .Where(z => !excluded.Contains(z) && !AutoIdSettings.IsDisabled(z))
                    .Where(z => ElementProperties.GetQuantSeries(z, maximumEnergy) != null)
                    .Select(z => ElementProperties.GetLines(z, ElementProperties.GetQuantSeries(z, maximumEnergy).Value)[0])
                    .Where(line => line.Energy < maximumEnergy && Math.Abs(line.Energy - peak.Key) <= tolerance)
                    .OrderBy(line => Math.Abs(line.Energy - peak.Key))
                    .FirstOrDefault();
                if (best != null)
                {
                    identified.Add(best.AtomicNumber);
                }
            }

            edSpectrum.SetIdentifiedElements(identified);
            return identified.ToList().AsReadOnly();
        }

        /// <inheritdoc />
        public void UpdatePeakLabels(IEdSpectrum spectrum, IEnumerable<int> identifiedElements = null, PeakLabelFormat format = PeakLabelFormat.Discovered)
        {
            EdSpectrum edSpectrum = SpectrumAnalysis.Require(spectrum);
            var counts = edSpectrum.GetChannelData().Select(c => (double)c).ToArray();
            var peaks = SpectrumAnalysis.FindPeaks(edSpectrum, counts, PeakSignificance);
            // Unlike identification, this labels the lines of all series, and it measures the
            // tolerance at the line's energy rather than at the peak's.
            edSpectrum.PeakLabels = (identifiedElements ?? edSpectrum.IdentifiedElements)
                .SelectMany(z => "KLM".SelectMany(series => ElementProperties.GetLines(z, series)))
                .Where(line => peaks.Any(p => Math.Abs(p.Key - line.Energy) <= Math.Max(0.03, SpectrumAnalysis.Fwhm(line.Energy) / 2)))
                .Select(line => new PeakLabel(line.AtomicNumber, line.Name, line.Energy))
                .ToList();
        }

        /// <inheritdoc />
        public IPeakParameters CalculatePeakParameters(IEdSpectrum spectrum, int atomicNumber)
        {
            EdSpectrum edSpectrum = SpectrumAnalysis.Require(spectrum);
            char? series = ElementProperties.GetQuantSeries(atomicNumber, SpectrumAnalysis.MaximumEnergy(edSpectrum));
            if (series == null)
            {
                throw new InvalidOperationException($"{ElementProperties.GetElementSymbol(atomicNumber)} has no line in the spectrum.");
            }

            XrayLine line = ElementProperties.GetLines(atomicNumber, series.Value)[0];
            PeakMeasurement peak = SpectrumAnalysis.MeasurePeak(edSpectrum, edSpectrum.GetChannelData().Select(c => (double)c).ToArray(), line.Energy);
            // Net counts of zero or less mean the line does not rise above the background.
            if (peak.NetCounts <= 0)
            {
                throw new InvalidOperationException($"The {ElementProperties.GetElementSymbol(atomicNumber)} {line.Name} line has no counts over the background.");
            }

            return new PeakParameters(peak.Centre, peak.Fwhm * 1000);
        }

        /// <inheritdoc />
        /// <remarks>Each column of pixels is a bar as high as the highest channel it spans.</remarks>
        public Bitmap CreateBitmap(IEdSpectrum spectrum, short width, short height)
        {
            EdSpectrum edSpectrum = SpectrumAnalysis.Require(spectrum);
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentException("The picture must have a positive size.");
            }

            int[] counts = edSpectrum.GetChannelData();
            // The floor of 1 keeps an all-zero spectrum from dividing by zero and draws it as
            // empty.
            double highest = Math.Max(1, counts.Max());
            var bitmap = new Bitmap(width, height);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
                for (int x = 0; x < width; x++)
                {
                    // With 2048 channels and a width of 512, column 3 spans channels 6 and 7. With
                    // 100 channels and a width of 400, column 1 gets first 0 and last 1, so every
                    // column covers at least one channel.
                    int first = x * counts.Length / width;
                    int last = Math.Max(first + 1, (x + 1) * counts.Length / width);
                    int bar = (int)Math.Round(Enumerable.Range(first, last - first).Max(c => counts[c]) / highest * height);
                    // Bars grow up from the bottom edge, and a bar of 0 draws nothing.
                    graphics.FillRectangle(Brushes.SteelBlue, x, height - bar, 1, bar);
                }
            }

            return bitmap;
        }

        /// <inheritdoc />
        public ISEMQuantStatus SEMQuantifySpectrum(IEdSpectrum spectrum, ISEMQuantSettings settings)
        {
            return SEMQuantifier.Quantify(SpectrumAnalysis.Require(spectrum), settings);
        }

        /// <summary>
        /// Tells whether a line of an identified element, or its escape peak, lies at a peak.
        /// </summary>
        private static bool Explains(IEnumerable<int> elements, double energy, double tolerance, double maximumEnergy)
        {
            // A peak also counts as explained when it lies one escape energy below a line, which
            // is where that line's escape peak falls.
            return elements
                .SelectMany(z => "KLM".SelectMany(series => ElementProperties.GetLines(z, series)))
                .Where(line => line.Energy < maximumEnergy)
                .Any(line => Math.Abs(line.Energy - energy) <= tolerance || Math.Abs(line.Energy - SpectrumAnalysis.EscapeEnergy - energy) <= tolerance);
        }
    }
}
