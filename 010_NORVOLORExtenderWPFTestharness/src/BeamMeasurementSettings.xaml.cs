/*
 * Lets the user choose the ED spectrum settings used for quant calibration. Each bound property
 * reads and writes straight through to OIHelper.QuantCalibrationSettings, so a choice takes effect
 * at once and the OK button only closes the window. The combo boxes offer the values listed in
 * OIHelper.EdSpectrumSettings.EdCapabilities, and DataContext is the window itself so bindings
 * resolve against these properties.
 */
using System.Windows;

namespace NORVOLOR.Extender.WPF.Testharness

{
    /// <summary>
    /// Interaction logic for BeamMeasurementSettings.xaml
    /// </summary>
    public partial class BeamMeasurementSettings
    {
        public int ProcessTime
        {
            get => OIHelper.QuantCalibrationSettings.EdSettings.ProcessTime;
            set => OIHelper.QuantCalibrationSettings.EdSettings.ProcessTime = value;
        }
        public int NumberOfChannels
        {
            get => OIHelper.QuantCalibrationSettings.EdSettings.NumberOfChannels;
            set => OIHelper.QuantCalibrationSettings.EdSettings.NumberOfChannels = value;
        }
        public int EnergyRange
        {
            get => OIHelper.QuantCalibrationSettings.EdSettings.EnergyRange;
            set => OIHelper.QuantCalibrationSettings.EdSettings.EnergyRange = value;
        }

        /// <summary>
        /// Unlike the other three properties, this value is stored on QuantCalibrationSettings
        /// itself, not on its EdSettings.
        /// </summary>
        public int TotalCountsInSpectrum
        {
            get => OIHelper.QuantCalibrationSettings.TotalCountsInSpectrum;
            set => OIHelper.QuantCalibrationSettings.TotalCountsInSpectrum = value;
        }

        public BeamMeasurementSettings()
        {
            InitializeComponent();
            ProcesstimeCombobox.ItemsSource = OIHelper.EdSpectrumSettings.EdCapabilities.AllowedProcessTimes;
            NumberofchannelsCombobox.ItemsSource = OIHelper.EdSpectrumSettings.EdCapabilities.AllowedNumberOfChannels;
            EnergyRangeCombobox.ItemsSource = OIHelper.EdSpectrumSettings.EdCapabilities.AllowedEnergyRanges;
            DataContext = this;
        }

        private void OKButton_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
