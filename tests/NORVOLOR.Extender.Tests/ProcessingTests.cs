/*
 * These tests run IEdSpectrumProcessing on real-time spectra taken from the steel sample. They
 * cover element identification with known and excluded elements, main-line peak parameters,
 * normalised and oxide-stoichiometric SEM quantification, and bitmap drawing of a spectrum.
 * Acquire takes each spectrum after putting the beam back on the field's centre. It is internal so
 * that other test classes can reuse it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NORVOLOR.Extender.Acquisition;
using NORVOLOR.Extender.Acquisition.Ed;
using NORVOLOR.Extender.Data.Ed;
using NORVOLOR.Extender.Processing;
using NORVOLOR.Extender.Processing.Ed;
using NORVOLOR.Extender.Processing.Quant;
using Xunit;

namespace NORVOLOR.Extender.Tests
{
    /// <summary>
    /// Spectrum processing as the harness's measurement and quantification tabs call it, on
    /// spectra computed by the instrument stand-in from its steel sample.
    /// </summary>
    public class ProcessingTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own processing
        /// object.
        /// </summary>
        private readonly IEdSpectrumProcessing processing = ProcessingFactory.CreateSpectrumProcessing();

        [Fact]
        public void IdentifiesTheSteelsElementsWithKnownAndExcludedElementsHonoured()
        {
            // This spectrum is acquired for 4 seconds, longer than in the other tests, because
            // identification depends on peaks clearing the detection limit.
            IEdSpectrum spectrum = Acquire(4);
            IAutoIdSettings settings = ProcessingFactory.CreateAutoIdSettings();

            var found = new HashSet<int>(processing.IdentifyElements(spectrum, settings));

            // Cr, Fe and Ni always; the steel's Si and Mn lie near the detection limit.
            Assert.Superset(new HashSet<int> { 24, 26, 28 }, found);
            // No element outside Si, Cr, Mn, Fe and Ni may be reported.
            Assert.Subset(new HashSet<int> { 14, 24, 25, 26, 28 }, found);
            // IdentifyElements also stores its result on the spectrum's IdentifiedElements.
            Assert.Equal(found, new HashSet<int>(spectrum.IdentifiedElements));

            // A known element such as gold (79) is reported even though the steel has none, and an
            // excluded element (Cr) is dropped even though it is present.
            settings.SetKnownElement(79, true);
            settings.SetExcludedElement(24, true);
            var identified = processing.IdentifyElements(spectrum, settings);
            Assert.Contains(79, identified);
            Assert.DoesNotContain(24, identified);
            Assert.Contains(26, identified);
            // An element in DisabledElements cannot be made known, and setting it throws
            // ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => settings.SetKnownElement(settings.DisabledElements.First(), true));
        }

        [Fact]
        public void PeakParametersGiveTheMainLinesCentreAndWidth()
        {
            IEdSpectrum spectrum = Acquire(2);

            IPeakParameters iron = processing.CalculatePeakParameters(spectrum, ElementProperties.GetAtomicNumberByElementSymbol("Fe"));

            // Fe K-alpha is at about 6.40 keV, so the centre must lie within 0.02 of 6.403.
            Assert.InRange(iron.Centre, 6.383, 6.423);
            Assert.InRange(iron.FWHM, 90, 170);
            // Hydrogen (1) has no line to fit, so CalculatePeakParameters throws
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => processing.CalculatePeakParameters(spectrum, 1));
        }

        [Fact]
        public void NormalisedQuantSharesOutTheLineIntensitiesTo100Percent()
        {
            IEdSpectrum spectrum = Acquire(2);
            IdentifySteel(spectrum);
            ISEMQuantSettings settings = ProcessingFactory.CreateSEMQuantSettings();

            ISEMQuantStatus status = processing.SEMQuantifySpectrum(spectrum, settings);

            Assert.Equal(QuantAnalysisStatus.Complete, status.Status);
            // Both weight and atomic percentages are normalised to 100, to six decimal places.
            Assert.Equal(100, status.Results.Sum(r => r.WeightPercent), 6);
            Assert.Equal(100, status.Results.Sum(r => r.AtomicPercent), 6);
            Assert.Equal(26, status.Results.OrderByDescending(r => r.WeightPercent).First().AtomicNumber);
            Assert.All(status.Results, r => Assert.True(r.IsQuantLine && r.LineType == "K" && r.WeightPercentSigma > 0));

            // Removing an element that is not in the list (0 is the harness's start state) changes nothing.
            settings.SetDeconvolutionElement(0, false);
            settings.SetDeconvolutionElement(25, false);
            // Removing both elements leaves the deconvolution list empty.
            Assert.Empty(settings.DeconvolutionElements);
            // Element 0 cannot be added to the list, and trying throws
            // ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => settings.SetDeconvolutionElement(0, true));
            settings.SetDeconvolutionElement(25, true);
            // With Mn as a deconvolution element and 3-sigma thresholding, Mn is dropped from the
            // results, yet the remaining elements still total 100.
            settings.Thresholding = true;
            settings.SigmaLevel = 3;
            status = processing.SEMQuantifySpectrum(spectrum, settings);
            Assert.DoesNotContain(status.Results, r => r.AtomicNumber == 25);
            Assert.Equal(100, status.Results.Sum(r => r.WeightPercent), 6);

            settings.TypeOfElementList = ElementListType.Fixed;
            // With a Fixed element list, SEMQuantifySpectrum throws QuantificationException for
            // these settings.
            Assert.Throws<QuantificationException>(() => processing.SEMQuantifySpectrum(spectrum, settings));
        }

        [Fact]
        public void StoichiometricQuantAddsOxygenForEachElementsOxide()
        {
            IEdSpectrum spectrum = Acquire(1);
            IdentifySteel(spectrum);
            ISEMQuantSettings settings = ProcessingFactory.CreateSEMQuantSettings();
            settings.ProcessingOption = ProcessingOption.ElementByStoichiometry;
            // Oxygen (8) is the combined element. Its amount is computed from the other elements
            // rather than measured, so its result is not a quant line.
            settings.CombinedElement = 8;
            settings.TypeOfIon = IonType.AsOxide;

            var results = processing.SEMQuantifySpectrum(spectrum, settings).Results.ToList();

            ISEMQuantResult oxygen = results.Single(r => r.AtomicNumber == 8);
            Assert.False(oxygen.IsQuantLine);
            Assert.Equal(100, results.Sum(r => r.WeightPercent), 6);
            // Fe and Cr are counted as M2O3, giving 3/2 oxygen per cation, and the other elements
            // as MO, giving 1. For example, 10 at% Cr and 20 at% Ni call for 15 + 20 = 35 at%
            // oxygen.
            double cations = results.Where(r => r.AtomicNumber != 8).Sum(r => r.AtomicPercent * (r.AtomicNumber == 26 ? 3 : r.AtomicNumber == 24 ? 3 : 2) / 2);
            Assert.Equal(cations, oxygen.AtomicPercent, 6);
        }

        [Fact]
        public void BitmapDrawsTheSpectrumScaledToItsHighestPeak()
        {
            IEdSpectrum spectrum = Acquire(1);
            int[] counts = DataTests.Counts(spectrum);
            // peak is the channel with the highest count.
            int peak = Array.IndexOf(counts, counts.Max());
            // Bitmap column x covers the channels up to (x + 1) * N / 200, so ironColumn is the
            // first column to reach the peak channel. With N = 2000 and the peak at channel 640,
            // (x + 1) * 10 > 640 first holds at x = 64.
            int ironColumn = Enumerable.Range(0, 200).First(x => (x + 1) * counts.Length / 200 > peak);

            using (System.Drawing.Bitmap bitmap = processing.CreateBitmap(spectrum, 200, 100))
            {
                // filled counts the non-white pixels in column x over the bitmap's 100 rows.
                Func<int, int> filled = x => Enumerable.Range(0, 100).Count(y => bitmap.GetPixel(x, y).ToArgb() != System.Drawing.Color.White.ToArgb());
                // The highest peak must reach 98 to 100 rows, and column 150, three quarters
                // across, must be nearly empty.
                Assert.InRange(filled(ironColumn), 98, 100);
                Assert.InRange(filled(150), 0, 10);
            }

            // A zero width makes CreateBitmap throw ArgumentException.
            Assert.Throws<ArgumentException>(() => processing.CreateBitmap(spectrum, 0, 100));
        }

        /// <summary>
        /// Marks the steel's main elements identified, as the harness's periodic table does, so the
        /// quantification does not hang on whether a minor element cleared the detection limit.
        /// </summary>
        private static void IdentifySteel(IEdSpectrum spectrum)
        {
            // These are Cr, Fe and Ni, the steel's main elements.
            foreach (int atomicNumber in new[] { 24, 26, 28 })
            {
                spectrum.SetIdentifiedElement(atomicNumber, true);
            }
        }

        /// <summary>
        /// Acquires a spectrum of the steel for a real time, as the harness's measurement tab does, with
        /// the beam put back on the field's centre wherever another test's scan left it.
        /// </summary>
        internal static IEdSpectrum Acquire(double seconds)
        {
            IEdSpectrumSettings settings = AcquireFactory.CreateEdSpectrumSettings();
            settings.EdSettings.AcquisitionMode = EdAcquireMode.RealTime;
            settings.EdSettings.AcquisitionTime = TimeSpan.FromSeconds(seconds);
            settings.ScanSettings.AcquisitionRegion.CreateMicroscopeRegion();
            NORVOLOR.Instrument.Hardware.Microscope.BeamX = NORVOLOR.Instrument.Hardware.Microscope.BeamY = 0.5;
            IEdSpectrumAcquisitionController controller = AcquireFactory.CreateEdSpectrumServer();
            var finished = new ManualResetEventSlim();
            controller.ExperimentFinished += (s, e) => finished.Set();
            IEdSpectrum spectrum = controller.StartAcquisition(settings);
            // The wait allows 10 seconds beyond the acquisition time.
            Assert.True(finished.Wait(TimeSpan.FromSeconds(seconds + 10)));
            return spectrum;
        }
    }
}
