/*
 * Holds one calibration's settings and serves as its own capabilities object, so the offered
 * elements are computed from its own EdSettings energy range whenever read. Validate combines the
 * hardware's check of EdSettings with checks on the element and the counts, and the controller
 * refuses to start on any error.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using NORVOLOR.Extender.Acquisition.Ed;
using NORVOLOR.Extender.Processing;

namespace NORVOLOR.Extender.Acquisition.Quant
{
    /// <summary>
    /// The settings of a quant calibration: a beam measurement on manganese (the instrument's
    /// standard) to 250 000 counts at first.
    /// </summary>
    internal sealed class QuantCalibrationSettings : IQuantCalibrationSettings, IQuantCalibrationCapabilities
    {
        private int calibrationElementAtomicNumber = 25;
        /// <summary>
        /// Left at the enum's first value, BeamOffsetMeasurement.
        /// </summary>
        private QuantCalibrationMode calibrationMode;

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <inheritdoc />
        public IEdSettings EdSettings { get; } = new EdSettings();

        /// <inheritdoc />
        public IQuantCalibrationCapabilities Capabilities
        {
            get { return this; }
        }

        /// <inheritdoc />
        public ReadOnlyCollection<int> AllowedCalibrationElements
        {
            get
            {
                // Recomputed on every read, with no change notification, so it follows the energy
                // range: an element qualifies when its quant series in that range is K and its
                // main K line lies at 1 keV or above.
                return Enumerable.Range(1, ElementProperties.MaximumAtomicNumber)
                    .Where(z => ElementProperties.GetQuantSeries(z, EdSettings.EnergyRange) == 'K' && ElementProperties.GetLines(z, 'K')[0].Energy >= 1)
                    .ToList()
                    .AsReadOnly();
            }
        }

        /// <inheritdoc />
        public int CalibrationElementAtomicNumber
        {
            get
            {
                return calibrationElementAtomicNumber;
            }

            set
            {
                calibrationElementAtomicNumber = value;
                // Raised on every set, with no equality check; TotalCountsInSpectrum raises
                // nothing.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CalibrationElementAtomicNumber)));
            }
        }

        /// <inheritdoc />
        public QuantCalibrationMode CalibrationMode
        {
            get
            {
                return calibrationMode;
            }

            set
            {
                calibrationMode = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CalibrationMode)));
            }
        }

        /// <inheritdoc />
        public int TotalCountsInSpectrum { get; set; } = 250000;

        /// <inheritdoc />
        public ValidationResults Validate()
        {
            // Starts from the hardware's own error list and adds to it, so all problems are
            // reported together.
            List<string> errors = EdHardware.Capabilities.Check(EdSettings);
            if (!AllowedCalibrationElements.Contains(CalibrationElementAtomicNumber))
            {
                errors.Add($"Element {CalibrationElementAtomicNumber} cannot calibrate in the {EdSettings.EnergyRange} keV range.");
            }

            if (TotalCountsInSpectrum <= 0)
            {
                errors.Add("The spectrum must be acquired to a positive number of counts.");
            }

            return new ValidationResults(errors);
        }
    }
}
