/*
 * Tests of the quant calibration server. Beam measurement scales unnormalised quant, and energy
 * calibration corrects a gain drift or fails while keeping the scale. Some tests move the beam to
 * the standard at 0.95 and back to the steel at 0.5. Others change detector gain, and each
 * restores the state in finally so later tests see the usual setup.
 */
using System;
using System.Linq;
using System.Threading;
using NORVOLOR.Extender.Acquisition;
using NORVOLOR.Extender.Acquisition.Ed;
using NORVOLOR.Extender.Acquisition.Quant;
using NORVOLOR.Extender.Data.Ed;
using NORVOLOR.Extender.Processing;
using NORVOLOR.Extender.Processing.Ed;
using NORVOLOR.Extender.Processing.Quant;
using NORVOLOR.Instrument;
using Xunit;

namespace NORVOLOR.Extender.Tests
{
    /// <summary>
    /// The calibrations of the harness's Calibrate window, and what depends on them.
    /// </summary>
    public class CalibrationTests
    {
        /// <summary>
        /// One processing object, used for peak fitting, element identification and quant.
        /// </summary>
        private readonly IEdSpectrumProcessing processing = ProcessingFactory.CreateSpectrumProcessing();

        [Fact]
        public void BeamMeasurementScalesUnnormalisedQuantAndByDifferenceFillsTo100()
        {
            IQuantCalibrationSettings settings = Settings(QuantCalibrationMode.BeamOffsetMeasurement);
            IQuantCalibrationController controller = AcquireFactory.CreateQuantCalibrationServer();
            BeamMeasurementResultEventArgs result = null;
            CalibrationFinishedEventArgs finished = null;
            controller.BeamMeasurementResult += (s, e) => result = e;
            controller.BeamMeasurementFinished += (s, e) => finished = e;

            // The beam measurement uses atomic number 25, with the beam on that standard.
            settings.CalibrationElementAtomicNumber = 25;
            Hardware.Microscope.BeamX = Hardware.Microscope.BeamY = 0.95;
            try
            {
                controller.StartCalibration(settings);
                // StartCalibration returns while the calibration runs, so the test polls IsIdle
                // for up to 30 seconds.
                Assert.False(controller.IsIdle);
                Assert.True(SpinWait.SpinUntil(() => controller.IsIdle, TimeSpan.FromSeconds(30)));
            }
            finally
            {
                // Puts the beam back on the steel, even if the calibration throws.
                Hardware.Microscope.BeamX = Hardware.Microscope.BeamY = 0.5;
            }

            Assert.Null(finished.Error);
            Assert.InRange(result.Percent, 50, 150);
            Assert.Equal(100, controller.PercentageComplete);
            IEdSpectrum spectrum = ProcessingTests.Acquire(2);
            processing.IdentifyElements(spectrum, ProcessingFactory.CreateAutoIdSettings());
            ISEMQuantSettings quant = ProcessingFactory.CreateSEMQuantSettings();
            // Unnormalised, so totals show the effect of the beam measurement rather than being
            // forced to 100.
            quant.Normalised = false;
            var unnormalised = processing.SEMQuantifySpectrum(spectrum, quant).Results.ToList();
            double iron = unnormalised.Single(r => r.AtomicNumber == 26).WeightPercent;
            Assert.InRange(iron, 40, 100);

            quant.ProcessingOption = ProcessingOption.ElementByDifference;
            // Carbon, atomic number 6, is the element that fills the remainder.
            quant.CombinedElement = 6;
            var byDifference = processing.SEMQuantifySpectrum(spectrum, quant).Results.ToList();
            double measured = byDifference.Where(r => r.IsQuantLine).Sum(r => r.WeightPercent);
            Assert.Equal(unnormalised.Sum(r => r.WeightPercent), measured, 6);
            // Carbon is 100 minus the measured total, floored at zero. A measured 92 gives carbon
            // 8, while a measured 103 gives 0 rather than -3.
            Assert.Equal(Math.Max(0, 100 - measured), byDifference.Single(r => r.AtomicNumber == 6 && !r.IsQuantLine).WeightPercent, 6);
            Assert.Equal(iron, byDifference.Single(r => r.AtomicNumber == 26).WeightPercent, 6);
        }

        [Fact]
        public void EnergyCalibrationMovesADriftedPeakBackToItsLine()
        {
            try
            {
                foreach (EdDetector detector in Hardware.EdDetectors)
                {
                    // A gain of 1.03 stretches the energy scale. Fe Ka near 6.40 keV shows at
                    // about 6.59, inside the 6.56 to 6.62 range checked next.
                    detector.Gain = 1.03;
                }

                double drifted = processing.CalculatePeakParameters(ProcessingTests.Acquire(1), 26).Centre;
                Assert.InRange(drifted, 6.56, 6.62);

                Assert.Null(Calibrate().Error);

                IEdSpectrum calibrated = ProcessingTests.Acquire(4);
                // After calibration the Fe peak is back within 0.02 keV of 6.403.
                Assert.InRange(processing.CalculatePeakParameters(calibrated, 26).Centre, 6.383, 6.423);
                // Turns an energy in keV into a channel index: the offset from the zero channel
                // divided by the channel width.
                Func<double, int> channel = e => (int)((e - calibrated.ZeroChannelValue) / ((EdSpectrum)calibrated).ChannelWidth);
                // The 7.41 to 7.55 keV window must have counts in every channel, and Ni (28) must
                // then be identified.
                Assert.DoesNotContain(0, DataTests.Counts(calibrated).Skip(channel(7.41)).Take(channel(7.55) - channel(7.41)));
                Assert.Contains(28, processing.IdentifyElements(calibrated, ProcessingFactory.CreateAutoIdSettings()));
            }
            finally
            {
                foreach (EdDetector detector in Hardware.EdDetectors)
                {
                    detector.Gain = 1;
                }

                // Restores unit gain and recalibrates, so later tests get the usual scale.
                Assert.Null(Calibrate().Error);
            }
        }

        [Fact]
        public void EnergyCalibrationOnAnInsignificantPeakFailsAndKeepsTheScale()
        {
            // Copies the energy scale so it can be compared after the failed calibration.
            var scale = EdHardware.EnergyScale.Values.ToList();
            Hardware.Microscope.BeamX = Hardware.Microscope.BeamY = 0.95;
            try
            {
                // Co Ka is absent from the Mn standard; once that is reported the rest is counted on the
                // steel, whose Fe Kb lies beside Co Ka.
                Assert.NotNull(Calibrate(27, 600, () => Hardware.Microscope.BeamX = Hardware.Microscope.BeamY = 0.5).Error);
            }
            finally
            {
                Hardware.Microscope.BeamX = Hardware.Microscope.BeamY = 0.5;
            }

            // A failed calibration leaves every scale value as it was.
            Assert.Equal(scale, EdHardware.EnergyScale.Values);
        }

        [Fact]
        public void SettingsForAnElementWithoutAKLineAreInvalid()
        {
            IQuantCalibrationSettings settings = Settings(QuantCalibrationMode.EnergyCalibration);
            settings.CalibrationElementAtomicNumber = 79;

            // Atomic number 79 is refused three ways: validation fails, it is not an allowed
            // element, and starting throws with exactly one validation error.
            Assert.False(settings.Validate().IsValid);
            Assert.DoesNotContain(79, settings.Capabilities.AllowedCalibrationElements);
            var error = Assert.Throws<InvalidSettingsException>(() => AcquireFactory.CreateQuantCalibrationServer().StartCalibration(settings));
            Assert.Single(error.ValidationResults.ValidationErrors);
        }

        /// <summary>
        /// Base settings for the tests: Fe (26) and 6000 total counts, in the mode given.
        /// </summary>
        private static IQuantCalibrationSettings Settings(QuantCalibrationMode mode)
        {
            IQuantCalibrationSettings settings = AcquireFactory.CreateQuantCalibrationSettings();
            settings.CalibrationMode = mode;
            settings.CalibrationElementAtomicNumber = 26;
            settings.TotalCountsInSpectrum = 6000;
            return settings;
        }

        /// <summary>
        /// Runs an energy calibration and waits up to 30 seconds for it to go idle. Returns the
        /// finished event's arguments, which stay null if the event never fired. The optional
        /// action runs when the server reports the peak insignificant.
        /// </summary>
        private static CalibrationFinishedEventArgs Calibrate(int atomicNumber = 26, int counts = 6000, Action onPeakInsignificant = null)
        {
            IQuantCalibrationSettings settings = Settings(QuantCalibrationMode.EnergyCalibration);
            settings.CalibrationElementAtomicNumber = atomicNumber;
            settings.TotalCountsInSpectrum = counts;
            IQuantCalibrationController controller = AcquireFactory.CreateQuantCalibrationServer();
            CalibrationFinishedEventArgs finished = null;
            controller.CalibrationPeakInsignificant += (s, e) => onPeakInsignificant?.Invoke();
            controller.EnergyCalibrationFinished += (s, e) => finished = e;
            controller.StartCalibration(settings);
            Assert.True(SpinWait.SpinUntil(() => controller.IsIdle, TimeSpan.FromSeconds(30)));
            return finished;
        }
    }
}
