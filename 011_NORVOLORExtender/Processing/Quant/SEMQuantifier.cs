/*
 * Turns a spectrum and its settings into weight and atomic percents per element. Quantify picks
 * the analysed elements and fits them together with the deconvolution and coating elements through
 * SpectrumAnalysis.Fit. It then converts each analysed element's fitted counts to counts per live
 * second, optionally drops weak ones and scales the rest to weight percent. Finally it adds the
 * combined element by difference or by stoichiometry and packs everything into SEMQuantResult
 * records inside an SEMQuantStatus.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NORVOLOR.Extender.Acquisition.Quant;
using NORVOLOR.Extender.Data.Ed;

namespace NORVOLOR.Extender.Processing.Quant
{
    /// <summary>
    /// SEM quantification in its plainest form: each element's line intensity (counts per live
    /// second of its main line, from the filtered least squares fit of the analysed,
    /// deconvolution and coating elements' line series) is taken as its share of the sample,
    /// with no matrix (ZAF) correction. Normalised: intensities over their sum, times 100 wt%.
    /// Unnormalised (and by difference): intensities over the last beam measurement's, times 100.
    /// By stoichiometry: oxygen from each element's oxide valence.
    /// </summary>
    internal static class SEMQuantifier
    {
        // Each element's valence in its common oxide; 0 for elements that form none.
        private static readonly int[] Valences = (
            "1 0 1 2 3 4 5 0 0 0 1 2 3 4 5 6 0 0 1 2 3 4 5 3 2 3 2 2 2 2 3 4 5 6 0 0 1 2 3 4 5 6 7 4 3 2 1 2 3 4 5 6 0 0 " +
            "1 2 3 4 3 3 3 3 3 3 3 3 3 3 3 3 3 4 5 6 7 4 4 4 3 2 3 2 3 4 0 0 1 2 3 4 5 6 5 4 3 3 3 3 3 3 3 2 3")
            .Split(' ').Select(int.Parse).ToArray();

        /// <summary>
        /// Quantifies a spectrum.
        /// </summary>
        /// <exception cref="QuantificationException">Nothing to quantify, or no beam measurement for unnormalised results.</exception>
        public static ISEMQuantStatus Quantify(EdSpectrum spectrum, ISEMQuantSettings settings)
        {
            double maximumEnergy = SpectrumAnalysis.MaximumEnergy(spectrum);
            // CurrentAndFixed takes the union, so an element that is in both lists appears only
            // once.
            IEnumerable<int> listed = settings.TypeOfElementList == ElementListType.CurrentSpectrum ? spectrum.IdentifiedElements
                : settings.TypeOfElementList == ElementListType.Fixed ? ((SEMQuantSettings)settings).FixedElements
                : spectrum.IdentifiedElements.Union(((SEMQuantSettings)settings).FixedElements);
            // With a processing option the combined element is computed afterwards, so it is left
            // out of the measured elements even when it is listed.
            bool hasCombined = settings.ProcessingOption != ProcessingOption.None;
            int coating = settings.SampleCoating.IsCoated ? settings.SampleCoating.CoatingElement : 0;
            // Elements with no quantifiable series below the spectrum's top energy are dropped,
            // and the rest are sorted by atomic number.
            var analysed = listed.Distinct()
                .Where(z => z != coating && !(hasCombined && z == settings.CombinedElement))
                .Where(z => ElementProperties.GetQuantSeries(z, maximumEnergy) != null)
                .OrderBy(z => z)
                .ToList();
            if (analysed.Count == 0)
            {
                throw new QuantificationException("There is no element with a line in the spectrum to quantify.");
            }

            if (spectrum.LiveTimeSeconds <= 0)
            {
                throw new QuantificationException("The spectrum has no live time.");
            }

            // Analysed elements come first and have already passed the same series filter, so each
            // one keeps an index in fitted. Deconvolution and coating elements only shape the fit
            // and get no result.
            var fitted = analysed
                .Concat(settings.DeconvolutionElements.Where(z => !analysed.Contains(z)))
                .Concat(coating > 0 ? new[] { coating } : new int[0])
                .Distinct()
                .Where(z => ElementProperties.GetQuantSeries(z, maximumEnergy) != null)
                .ToList();
            var series = fitted.Select(z => ElementProperties.GetLines(z, ElementProperties.GetQuantSeries(z, maximumEnergy).Value)).ToList();
            FitResult fit = SpectrumAnalysis.Fit(spectrum, spectrum.GetChannelData().Select(c => (double)c).ToArray(), series);

            var intensities = new Dictionary<int, double>();
            var sigmas = new Dictionary<int, double>();
            foreach (int z in analysed)
            {
                int i = fitted.IndexOf(z);
                // A negative fitted count is clamped to 0. With thresholding, an element is kept
                // only if its counts reach SigmaLevel sigmas: counts of 25 with a sigma of 10 at
                // level 3 need 30, so that element is dropped from the results entirely.
                double intensity = Math.Max(0, fit.Counts[i]);
                if (!settings.Thresholding || intensity >= settings.SigmaLevel * fit.Sigmas[i])
                {
                    // Dividing by live time puts spectra of different lengths on one scale; the
                    // live-time check above keeps this division finite.
                    intensities[z] = intensity / spectrum.LiveTimeSeconds;
                    sigmas[z] = fit.Sigmas[i] / spectrum.LiveTimeSeconds;
                }
            }

            double total = intensities.Values.Sum();
            // By difference is always unnormalised, because normalising to 100 would leave nothing
            // for the difference to fill.
            bool normalised = settings.Normalised && settings.ProcessingOption != ProcessingOption.ElementByDifference;
            double reference = normalised ? total : BeamMeasurements.ReferenceRate;
            // A reference of zero or less means that every element was dropped or clamped to 0, or
            // that the beam reference rate is not positive.
            if (reference <= 0)
            {
                throw new QuantificationException(normalised
                    ? "No element's line stands out of the background."
                    : "Unnormalised quantification needs a beam measurement: run one first.");
            }

            // For example, normalised intensities of 300 and 100 counts/s give 75 and 25 wt%.
            var weights = intensities.ToDictionary(p => p.Key, p => 100 * p.Value / reference);
            if (settings.ProcessingOption == ProcessingOption.ElementByDifference)
            {
                // Measured values of 60 and 25 wt% leave 15 wt% for the combined element; a
                // measured total above 100 gives it 0.
                weights[settings.CombinedElement] = Math.Max(0, 100 - weights.Values.Sum());
            }
            else if (settings.ProcessingOption == ProcessingOption.ElementByStoichiometry)
            {
                // The table is indexed by atomic number minus one, and each atom supplies
                // valence/2 combined atoms. For example, 40 wt% of an element with atomic weight
                // 40 and valence 2 gives 1, which times a combined atomic weight of 16 adds 16
                // wt%.
                double moles = weights.Sum(p => p.Value / ElementProperties.GetAtomicWeight(p.Key) * Valences[p.Key - 1] / 2.0);
                weights[settings.CombinedElement] = moles * ElementProperties.GetAtomicWeight(settings.CombinedElement);
                // When Normalised is set, the measured weights already sum to 100, so adding the
                // combined element pushes the total over 100. Rescaling fixes this: a total of 116
                // has each value multiplied by 100/116.
                if (settings.Normalised)
                {
                    double sum = weights.Values.Sum();
                    weights = weights.ToDictionary(p => p.Key, p => 100 * p.Value / sum);
                }
            }

            // Atomic percent divides each weight by its atomic weight and rescales to 100 over all
            // results, the combined element included.
            double atoms = weights.Sum(p => p.Value / ElementProperties.GetAtomicWeight(p.Key));
            // Results are ordered by atomic number, and the combined element gets an empty line
            // type and a sigma of 0. The sigma keeps the intensity's relative error: 200 counts/s
            // with a sigma of 10 at 40 wt% gives 2 wt%. Every result shares the fit's reduced
            // chi-square.
            var results = weights.OrderBy(p => p.Key).Select(p => (ISEMQuantResult)new SEMQuantResult
            {
                AtomicNumber = p.Key,
                LineType = intensities.ContainsKey(p.Key) ? ElementProperties.GetQuantSeries(p.Key, maximumEnergy).ToString() : string.Empty,
                WeightPercent = p.Value,
                WeightPercentSigma = intensities.ContainsKey(p.Key) && intensities[p.Key] > 0 ? p.Value * sigmas[p.Key] / intensities[p.Key] : 0,
                AtomicPercent = atoms > 0 ? 100 * p.Value / ElementProperties.GetAtomicWeight(p.Key) / atoms : 0,
                ConfidenceFactor = fit.ReducedChiSquare,
                IsQuantLine = intensities.ContainsKey(p.Key),
            }).ToList();
            // The count covers only the measured elements, while the total sums every result; the
            // invariant culture keeps the decimal point fixed.
            string message = string.Format(
                CultureInfo.InvariantCulture,
                "{0} elements quantified, {1}; total {2:F2} wt%.",
                intensities.Count,
                normalised ? "normalised" : "unnormalised",
                results.Sum(r => r.WeightPercent));
            // Results from a spectrum that is still acquiring are marked Pending.
            return new SEMQuantStatus(spectrum.IsAcquiring ? QuantAnalysisStatus.Pending : QuantAnalysisStatus.Complete, message, results);
        }
    }

    /// <summary>
    /// An element's quantification result.
    /// </summary>
    internal sealed class SEMQuantResult : ISEMQuantResult
    {
        /// <inheritdoc />
        public int AtomicNumber { get; set; }

        /// <inheritdoc />
        public string LineType { get; set; }

        /// <inheritdoc />
        public double WeightPercent { get; set; }

        /// <inheritdoc />
        public double WeightPercentSigma { get; set; }

        /// <inheritdoc />
        public double AtomicPercent { get; set; }

        /// <inheritdoc />
        public double ConfidenceFactor { get; set; }

        /// <inheritdoc />
        public bool IsQuantLine { get; set; }
    }

    /// <summary>
    /// A quantification's outcome.
    /// </summary>
    internal sealed class SEMQuantStatus : ISEMQuantStatus
    {
        public SEMQuantStatus(QuantAnalysisStatus status, string statusMessage, IEnumerable<ISEMQuantResult> results)
        {
            Status = status;
            StatusMessage = statusMessage;
            Results = results;
        }

        /// <inheritdoc />
        public QuantAnalysisStatus Status { get; }

        /// <inheritdoc />
        public string StatusMessage { get; }

        /// <inheritdoc />
        public IEnumerable<ISEMQuantResult> Results { get; }
    }

    /// <summary>
    /// A chord list pixel's quantification.
    /// </summary>
    internal sealed class PixelSEMQuantStatus : IPixelSEMQuantStatus
    {
        /// <inheritdoc />
        public int ChordListId { get; set; }

        /// <inheritdoc />
        public int PixelX { get; set; }

        /// <inheritdoc />
        public int PixelY { get; set; }

        /// <inheritdoc />
        public long TotalNumberOfCounts { get; set; }

        /// <inheritdoc />
        public ISEMQuantStatus QuantStatus { get; set; }
    }
}
