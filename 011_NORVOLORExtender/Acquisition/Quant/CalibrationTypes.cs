using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using NORVOLOR.Extender.Acquisition.Ed;
using NORVOLOR.Extender.Data.Ed;

namespace NORVOLOR.Extender.Acquisition.Quant
{
    /// <summary>
    /// What a quant calibration measures.
    /// </summary>
    public enum QuantCalibrationMode
    {
        /// <summary>The beam current, as the count rate of the calibration element's line; unnormalised quantification scales by it.</summary>
        BeamOffsetMeasurement,

        /// <summary>The energy scale, from the measured position of the calibration element's line.</summary>
        EnergyCalibration
    }

    /// <summary>
    /// How a beam measurement compares with the last one.
    /// </summary>
    public enum BeamMeasurementResultStatus
    {
        /// <summary>Within 1% of the last measurement (or the first one).</summary>
        InsideTolerance,

        /// <summary>More than 1% from the last measurement.</summary>
        OutsideTolerance
    }

    /// <summary>
    /// An energy window, in keV.
    /// </summary>
    public interface IEnergyRange
    {
        /// <summary>Gets the lower energy.</summary>
        double LowerEnergy { get; }

        /// <summary>Gets the upper energy.</summary>
        double UpperEnergy { get; }
    }

    /// <summary>
    /// What a quant calibration offers.
    /// </summary>
    public interface IQuantCalibrationCapabilities : INotifyPropertyChanged
    {
        /// <summary>Gets the elements whose K line can calibrate in the settings' energy range.</summary>
        ReadOnlyCollection<int> AllowedCalibrationElements { get; }
    }

    /// <summary>
    /// The settings of a quant calibration.
    /// </summary>
    public interface IQuantCalibrationSettings : INotifyPropertyChanged
    {
        /// <summary>Gets the ED hardware settings of the calibration's acquisition.</summary>
        IEdSettings EdSettings { get; }

        /// <summary>Gets what the calibration offers.</summary>
        IQuantCalibrationCapabilities Capabilities { get; }

        /// <summary>Gets or sets the element on which the calibration is made.</summary>
        int CalibrationElementAtomicNumber { get; set; }

        /// <summary>Gets or sets what the calibration measures.</summary>
        QuantCalibrationMode CalibrationMode { get; set; }

        /// <summary>Gets or sets the counts the calibration's spectrum is acquired to.</summary>
        int TotalCountsInSpectrum { get; set; }

        /// <summary>
        /// Checks the settings.
        /// </summary>
        /// <returns>What is wrong, if anything.</returns>
        ValidationResults Validate();
    }

    /// <summary>
    /// Raised when a calibration's acquisition has finished; setting <see cref="Cancel"/> skips
    /// the calibration that would follow.
    /// </summary>
    public class CalibrationAcquisitionFinishedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CalibrationAcquisitionFinishedEventArgs"/> class.
        /// </summary>
        /// <param name="success">Whether the spectrum reached its counts.</param>
        /// <param name="error">The failure, or null.</param>
        public CalibrationAcquisitionFinishedEventArgs(bool success, Exception error)
        {
            Success = success;
            Error = error;
        }

        /// <summary>Gets a value indicating whether the spectrum reached its counts.</summary>
        public bool Success { get; }

        /// <summary>Gets the failure, or null.</summary>
        public Exception Error { get; }

        /// <summary>Gets or sets a value indicating whether the calibration is abandoned.</summary>
        public bool Cancel { get; set; }
    }

    /// <summary>
    /// Raised when a calibration has finished.
    /// </summary>
    public class CalibrationFinishedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CalibrationFinishedEventArgs"/> class.
        /// </summary>
        /// <param name="error">The failure, or null.</param>
        public CalibrationFinishedEventArgs(Exception error)
        {
            Error = error;
        }

        /// <summary>Gets the failure, or null.</summary>
        public Exception Error { get; }
    }

    /// <summary>
    /// Raised with a beam measurement's result; setting <see cref="Cancel"/> keeps the last measurement.
    /// </summary>
    public class BeamMeasurementResultEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BeamMeasurementResultEventArgs"/> class.
        /// </summary>
        /// <param name="status">How the measurement compares with the last one.</param>
        /// <param name="percent">The measurement in percent of the last one.</param>
        public BeamMeasurementResultEventArgs(BeamMeasurementResultStatus status, double percent)
        {
            Status = status;
            Percent = percent;
        }

        /// <summary>Gets how the measurement compares with the last one.</summary>
        public BeamMeasurementResultStatus Status { get; }

        /// <summary>Gets the measurement in percent of the last one.</summary>
        public double Percent { get; }

        /// <summary>Gets or sets a value indicating whether the measurement is not kept.</summary>
        public bool Cancel { get; set; }
    }

    /// <summary>
    /// Raised, once per calibration, when the calibration line does not stand out of the
    /// background by three sigmas after a tenth of the counts.
    /// </summary>
    public class CalibrationPeakInsignificantEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CalibrationPeakInsignificantEventArgs"/> class.
        /// </summary>
        public CalibrationPeakInsignificantEventArgs(double peakCounts, double lowEnergyBackgroundCounts, double highEnergyBackgroundCounts, TimeSpan elapsedTime, TimeSpan estimatedTimeToCompletion)
        {
            PeakCounts = peakCounts;
            LowEnergyBackgroundCounts = lowEnergyBackgroundCounts;
            HighEnergyBackgroundCounts = highEnergyBackgroundCounts;
            ElapsedTime = elapsedTime;
            EstimatedTimeToCompletion = estimatedTimeToCompletion;
        }

        /// <summary>Gets the counts in the line's window.</summary>
        public double PeakCounts { get; }

        /// <summary>Gets the background counts below the window, for the window's width.</summary>
        public double LowEnergyBackgroundCounts { get; }

        /// <summary>Gets the background counts above the window, for the window's width.</summary>
        public double HighEnergyBackgroundCounts { get; }

        /// <summary>Gets the time acquired so far.</summary>
        public TimeSpan ElapsedTime { get; }

        /// <summary>Gets the time still needed.</summary>
        public TimeSpan EstimatedTimeToCompletion { get; }
    }

    /// <summary>
    /// Acquires spectra on a calibration element and calibrates from them.
    /// </summary>
    public interface IQuantCalibrationController : INotifyPropertyChanged
    {
        /// <summary>Raised when a beam measurement's acquisition starts.</summary>
        event EventHandler BeamMeasurementAcquisitionStarted;

        /// <summary>Raised when a beam measurement's acquisition has finished.</summary>
        event EventHandler<CalibrationAcquisitionFinishedEventArgs> BeamMeasurementAcquisitionFinished;

        /// <summary>Raised with the beam measurement, before it is kept.</summary>
        event EventHandler<BeamMeasurementResultEventArgs> BeamMeasurementResult;

        /// <summary>Raised when a beam measurement has finished.</summary>
        event EventHandler<CalibrationFinishedEventArgs> BeamMeasurementFinished;

        /// <summary>Raised when the calibration line hardly stands out of the background.</summary>
        event EventHandler<CalibrationPeakInsignificantEventArgs> CalibrationPeakInsignificant;

        /// <summary>Raised when an energy calibration's acquisition starts.</summary>
        event EventHandler EnergyCalibrationAcquisitionStarted;

        /// <summary>Raised when an energy calibration's acquisition has finished.</summary>
        event EventHandler<CalibrationAcquisitionFinishedEventArgs> EnergyCalibrationAcquisitionFinished;

        /// <summary>Raised when an energy calibration has finished.</summary>
        event EventHandler<CalibrationFinishedEventArgs> EnergyCalibrationFinished;

        /// <summary>Gets a value indicating whether no calibration runs.</summary>
        bool IsIdle { get; }

        /// <summary>Gets the calibration spectrum's counts in percent of its target.</summary>
        double PercentageComplete { get; }

        /// <summary>Gets the acquisition time still needed.</summary>
        TimeSpan EstimatedTimeToCompletion { get; }

        /// <summary>Gets the calibration line's window.</summary>
        IEnergyRange CurrentEnergyWindow { get; }

        /// <summary>Gets the spectrum being acquired for the calibration.</summary>
        IEdSpectrum CurrentCalibrationSpectrum { get; }

        /// <summary>
        /// Starts a calibration.
        /// </summary>
        /// <param name="settings">The calibration's settings.</param>
        /// <exception cref="InvalidSettingsException">The settings are not valid.</exception>
        /// <exception cref="AcquisitionStartException">The hardware is busy or refused the settings.</exception>
        void StartCalibration(IQuantCalibrationSettings settings);

        /// <summary>
        /// Stops the calibration's acquisition; the calibration then fails.
        /// </summary>
        void StopCalibration();
    }
}
