using System;
using System.Globalization;
using System.Windows;
using System.ComponentModel;
using NORVOLOR.Extender.Acquisition.Quant;
using System.Text;
using NORVOLOR.Extender.Acquisition.Ed;
using NORVOLOR.Extender.Controls.Spectrum;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using NORVOLOR.Extender.Controls;
using System.Diagnostics.CodeAnalysis;
namespace NORVOLOR.Extender.WPF.Testharness
{
    /// <summary>
    /// Interaction logic for Calibrate.xaml
    /// </summary>
    public partial class Calibrate : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// The calibration controller instance
        /// </summary>
        private readonly IQuantCalibrationController controller;

        /// <summary>
        /// The  calibration settings instance
        /// </summary>
        private readonly IQuantCalibrationSettings settings;

        /// <summary>
        /// The currently selected calibration element
        /// </summary>
        private int currentCalibrationElement;

        /// <summary>
        /// Whether the user has already been warned about an insignificant calibration peak
        /// </summary>
        private bool userWarnedOnCalibrationPeakInsignificant;

        /// <summary>
        /// The elements allowed for calibration
        /// </summary>
        private ReadOnlyCollection<int> allowedCalibrationElements;

        /// <summary>
        /// Implements the property changed event handler
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Sets/gets the currently selected calibration element
        /// </summary>
        public int CurrentCalibrationElement
        {
            get
            {
                return this.currentCalibrationElement;
            }
            
            set
            {
                // Raises PropertyChanged only when the element actually changes, so
                // CalibrateElementCombo, whose DataContext is this window, is not re-notified when
                // settings echo back the same atomic number.
                if (value != this.currentCalibrationElement)
                {
                    this.currentCalibrationElement = value;
                    this.OnPropertyChanged("CurrentCalibrationElement");
                }
            }
        }

        /// <summary>
        /// Sets/gets the list of elements that the instrument/detector is capable of calibration
        /// on.
        /// </summary>
        public ReadOnlyCollection<int> AllowedCalibrationElements
        {
            get 
            {
                return this.allowedCalibrationElements; 
            }

            set
            {
                // This compares references, so a new collection with the same elements still
                // counts as a change and raises the event.
                if (this.allowedCalibrationElements != value)
                {
                    this.allowedCalibrationElements = value;
                    this.OnPropertyChanged("AllowedCalibrationElements");
                }
            }
        }


        /// <summary>
        /// Raises the PropertyChanged event
        /// </summary>
        /// <param name="propertyName">Name of the property</param>
        private void OnPropertyChanged(string propertyName)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Order matters here. The allowed list is assigned before the current element so the combo
        /// has its items before it gets a selection. The routine combo is set before subscribing to
        /// settings changes, so the mode that RoutineCombobox_SelectionChanged writes back during
        /// construction is not echoed into OnSettingsPropertyChanged.
        /// </summary>
        public Calibrate()
        {
            InitializeComponent();

            // Set DataContext for ElementCombo
            this.CalibrateElementCombo.DataContext = this;

            // The settings will published calibration settings
            settings = OIHelper.QuantCalibrationSettings;

            // Copy the current ED settings into the QUANT calibration settings
            IEdSpectrumSettings edSettings = OIHelper.EdSpectrumSettings;
            // The calibration starts from a copy of the current ED acquisition settings, not from
            // the settings last used for calibration.
            settings.EdSettings.CopyFrom(edSettings.EdSettings);

            // Initialize the UI with values from the settings
            this.AllowedCalibrationElements = settings.Capabilities.AllowedCalibrationElements;

            this.CurrentCalibrationElement = settings.CalibrationElementAtomicNumber;

            // If the mode is neither value, nothing is selected in the routine combo and
            // SettingsButton keeps the visibility set in the XAML.
            if (settings.CalibrationMode == QuantCalibrationMode.BeamOffsetMeasurement)
            {
                RoutineCombobox.SelectedIndex = 0;
                this.SettingsButton.Visibility = Visibility.Hidden;
            }
            else if (settings.CalibrationMode == QuantCalibrationMode.EnergyCalibration)
            {
                RoutineCombobox.SelectedIndex = 1;
                this.SettingsButton.Visibility = Visibility.Visible;
            }

            // These subscriptions are to shared objects from OIHelper and are removed in
            // OnClosing.
            settings.PropertyChanged += OnSettingsPropertyChanged;
            settings.Capabilities.PropertyChanged += OnCapabilitiesPropertyChanged;

            // Clear the status box
            this.CurrentStatusTextbox.Text = string.Empty;

            // get a reference to the controller and register events
            controller = OIHelper.QuantCalibrationController;
            controller.BeamMeasurementAcquisitionStarted += OnBeamMeasurementAcquisitionStarted;
            controller.BeamMeasurementAcquisitionFinished += OnBeamMeasurementAcquisitionFinished;
            controller.BeamMeasurementResult += OnBeamMeasurementResult;
            controller.BeamMeasurementFinished += OnBeamMeasurementFinished;
            controller.CalibrationPeakInsignificant += OnCalibrationPeakInsignificant;
            controller.EnergyCalibrationAcquisitionStarted += OnEnergyCalibrationAcquisitionStarted;
            controller.EnergyCalibrationAcquisitionFinished += OnEnergyCalibrationAcquisitionFinished;
            controller.EnergyCalibrationFinished += OnEnergyCalibrationFinished;
            controller.PropertyChanged += OnControllerPropertyChanged;
        }

        /// <summary>
        /// Handles the RoutineCombobox_SelectionChanged event
        /// </summary>
        /// <param name="sender">Owner of the event</param>
        /// <param name="e">Selection changed event data</param>
        private void RoutineCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 is "Beam measurement". Any other index, including -1 when nothing is
            // selected, selects energy calibration.
            if (this.RoutineCombobox.SelectedIndex  == 0)
            {
                this.SettingsButton.Visibility = Visibility.Hidden;
                // This write can come back through OnSettingsPropertyChanged. That handler sets
                // the same index again, which does not raise SelectionChanged, so the two handlers
                // do not loop.
                settings.CalibrationMode = QuantCalibrationMode.BeamOffsetMeasurement;
            }
            else
            {
                this.SettingsButton.Visibility = Visibility.Visible;
                settings.CalibrationMode = QuantCalibrationMode.EnergyCalibration;
            }
        }

        /// <summary>
        /// Event raised when a calibration setting changes
        /// </summary>
        /// <param name="sender">Owner of the event</param>
        /// <param name="e">Property changed event data</param>
        private void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Property names are matched as string literals, so renaming a settings property
            // silently stops this sync.
            if (e.PropertyName == "CalibrationElementAtomicNumber")
            {
                this.CurrentCalibrationElement = settings.CalibrationElementAtomicNumber;
            }
            else if (e.PropertyName == "CalibrationMode")
            {
                if (settings.CalibrationMode == QuantCalibrationMode.BeamOffsetMeasurement)
                {
                    RoutineCombobox.SelectedIndex = 0;
                }
                else if (settings.CalibrationMode == QuantCalibrationMode.EnergyCalibration)
                {
                    RoutineCombobox.SelectedIndex = 1;
                }
            }
        }

        /// <summary>
        /// Event raised when a calibration capability changes
        /// </summary>
        /// <param name="sender">Owner of the event</param>
        /// <param name="e">Property changed event data</param>
        private void OnCapabilitiesPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "AllowedCalibrationElements")
            {
                this.AllowedCalibrationElements = settings.Capabilities.AllowedCalibrationElements;
                // The element is re-applied after the list is replaced so the combo selects it
                // from the new items.
                this.CurrentCalibrationElement = settings.CalibrationElementAtomicNumber;
            }
        }

        /// <summary>
        /// Event raised when a calibration controller property changes
        /// </summary>
        /// <param name="sender">Owner of the event</param>
        /// <param name="e">Property changed event data</param>
        private void OnControllerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every UI update here is queued with BeginInvoke, so this handler can be raised on
            // any thread without blocking the raiser. The lambdas read controller properties when
            // they run, so they show the value current at that moment, not at the time of the
            // event.
            if (e.PropertyName == "CurrentCalibrationSpectrum")
            {
                this.Dispatcher.BeginInvoke(
                    new Action(
                        () =>
                        this.spectrumViewer.Spectrum = controller.CurrentCalibrationSpectrum));
            }
            if (e.PropertyName == "PercentageComplete")
            {
                this.Dispatcher.BeginInvoke(
                    new Action(
                        () =>
                {
                    this.CalibrateProgressBar.Value = controller.PercentageComplete;

                    //formatting is a TimeSpan when calibrationReport.EstimatedTimeToCompletion;
                    this.EstimateTimeLabel.Content = controller.EstimatedTimeToCompletion.Ticks == 0 ? string.Empty : controller.EstimatedTimeToCompletion.ToString("hh\\:mm\\:ss", CultureInfo.CurrentCulture);
                }));
                return;
            }

            if (e.PropertyName == "CurrentEnergyWindow")
            {
                var energyWindow = controller.CurrentEnergyWindow;
                // A null window leaves the window drawn earlier on the viewer. The array is built
                // before dispatching, so the lambda uses the bounds read at event time.
                if(energyWindow != null)
                {
                    var color = System.Windows.Media.Color.FromArgb((byte)255, (byte)255, (byte)0, (byte)119);

                    EnergyWindow[] windows = new EnergyWindow[] { new EnergyWindow(energyWindow.LowerEnergy, energyWindow.UpperEnergy, color) };
                    this.Dispatcher.BeginInvoke(
                        new Action(
                            () =>
                            {
                                this.spectrumViewer.EnergyWindowsSource = windows;
                            }));
                }
                return;
            }
            if (e.PropertyName == "IsIdle")
            {
                this.Dispatcher.BeginInvoke(
                    new Action(
                        () => this.CurrentStatusTextbox.Text = controller.IsIdle ? "Data acquisition is Idle." : "Data is currently acquiring."));
            }
        }

        /// <summary>
        /// Event raised when the StartCalibrate button is clicked
        /// </summary>
        /// <param name="sender">Owner of the event</param>
        /// <param name="e">Event data</param>
        private void StartCalibrateButton_Click(object sender, System.EventArgs e)
        {
            // set the confuguration settings
            settings.CalibrationElementAtomicNumber = this.CurrentCalibrationElement;

            // The chosen element is copied into settings before Validate, so validation checks the
            // element that will actually be used. Each validation error is shown on its own line.
            var validationResults = settings.Validate();
            if (!validationResults.IsValid)
            {
                // Showa  user friendly veriosn of the validation results
                MessageBox.Show(
                    string.Format(CultureInfo.CurrentCulture, "The settings are not valid{0}", Environment.NewLine)
                    + string.Join(Environment.NewLine, validationResults.ValidationErrors),
                    "Invalid settings");
                return;
            }
            // The progress bar is reset before starting, because the bar keeps the last value
            // reported by the previous run.
            this.CalibrateProgressBar.Value = 0;
            this.controller.StartCalibration(settings);
            // This is reset on every start, so the insignificant-peak prompt can appear once in
            // each run.
            this.userWarnedOnCalibrationPeakInsignificant = false;
        }


        /// <summary>
        /// Event raised when the Stop calibration button is clicked
        /// </summary>
        /// <param name="sender">Owner of the event</param>
        /// <param name="e">Event data</param>
        private void StopCalibrateButton_Click(object sender, System.EventArgs e)
        {
            this.controller.StopCalibration();
        }

        /// <summary>
        /// Event raised when the calibrator starts acquiring data for a measurement
        /// </summary>
        /// <param name="sender">Owner of the event</param>
        /// <param name="e">Event data</param>
        private void OnBeamMeasurementAcquisitionStarted(object sender, System.EventArgs e)
        {
            this.EnableCalibrationControls(false);
        }

        /// <summary>
        /// Event raised when the calibrator completes acquiring data for a measurement
        /// </summary>
        /// <param name="sender">Owner of the event</param>
        /// <param name="e">Event data</param>
        private void OnBeamMeasurementAcquisitionFinished(object sender, CalibrationAcquisitionFinishedEventArgs e)
        {
            // Cancel is set on every failure, with or without an Error; the message box appears
            // only when an Error is attached. These handlers call MessageBox.Show directly, and
            // the modal prompt blocks the raising thread until answered, so Cancel is set before
            // the controller regains control.
            if (!e.Success)
            {
                // determine if the exception on the event
                if (e.Error != null)
                {
                    // Display a message to the user
                    MessageBox.Show(
                        string.Format(
                            CultureInfo.CurrentCulture,
                            "Beam measurement acquisition did not complete successfully {0} {1}",
                            System.Environment.NewLine,
                            e.Error.Message),
                        "Beam measurement");
                }

                e.Cancel = true;

                this.EnableCalibrationControls(true);
            }
        }

        /// <summary>
        /// Event raised when the calibrator has detemined that the current measurement should be analyzed
        /// and the saved as a historical measurement.
        /// </summary>
        /// <param name="sender">Owner of the event</param>
        /// <param name="e">Event data</param>
        private void OnBeamMeasurementResult(object sender, BeamMeasurementResultEventArgs e)
        {
            // Build as simple user friendly message string
            string message = string.Empty;
            // Only the two tolerance statuses are expected; any other status throws out of this
            // handler into whoever raised the event. For example, a Percent of 97.456 is shown as
            // "97.46%".
            if (e.Status == BeamMeasurementResultStatus.OutsideTolerance)
            {
                message = string.Format(
                    CultureInfo.CurrentCulture,
                    "The beam current is {0:0.00}% of the last value",
                    e.Percent);
            }
            else if (e.Status == BeamMeasurementResultStatus.InsideTolerance)
            {
                message = "Measurement OK";
            }
            else
            {
                throw new InvalidOperationException("Unexpected result status");
            }

            // On "Yes" the controls stay disabled until BeamMeasurementFinished re-enables them.
            // On "No" the handler cancels and re-enables them itself.
            if (MessageBox.Show(
                string.Format(
                    CultureInfo.CurrentCulture,
                    "Do you want to save the beam measurement? {0}{0}{1}",
                    System.Environment.NewLine,
                    message),
                "Beam measurement",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question) == MessageBoxResult.No)
            {
                e.Cancel = true;

                this.EnableCalibrationControls(true);
            }
        }

        /// <summary>
        /// Event raised when the calibrator is finished with the measurement operation
        /// </summary>
        /// <param name="sender">Owner of the event</param>
        /// <param name="e">Event data</param>
        private void OnBeamMeasurementFinished(object sender, CalibrationFinishedEventArgs e)
        {
            if (e.Error != null)
            {
                // Notify the user of the error
                MessageBox.Show(
                    string.Format(
                    CultureInfo.CurrentCulture,
                    "Failed to perform beam measurement:{0}{0}{1}",
                    System.Environment.NewLine,
                    e.Error.Message),
                    "Beam measurement",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
            }

            // The controls are re-enabled whether or not an Error is reported.
            this.EnableCalibrationControls(true);
        }

        /// <summary>
        /// Event raised if the calibration peak does not seem signifiant
        /// </summary>
        /// <param name="sender">Owner of the event</param>
        /// <param name="e">Event data</param>
        private void OnCalibrationPeakInsignificant(
            object sender,
            CalibrationPeakInsignificantEventArgs e)
        {
            // The warning is shown at most once per run, even if the controller raises it
            // repeatedly.
            if (this.userWarnedOnCalibrationPeakInsignificant)
            {
                return;
            }

            StringBuilder message = new StringBuilder();

            message.AppendFormat(
                                    CultureInfo.CurrentCulture,
                                    "The calibration peak is not significantly greater than the background:"
                                    + "{0}Peak counts: {1}{0}Low energy background: {2}{0}high energy background: {3}{0}{0}",

                                    Environment.NewLine,
                                    e.PeakCounts,
                                    e.LowEnergyBackgroundCounts,
                                    e.HighEnergyBackgroundCounts);

            message.AppendFormat(
                                    CultureInfo.CurrentCulture,
                                    "The calibration process has been running for {0:hh\\:mm\\:ss}",
                                    e.ElapsedTime);

            // formatting is a TimeSpan when calibrationReport.EstimatedTimeToCompletion;
            if (e.EstimatedTimeToCompletion.TotalSeconds > 0)
            {
                // This part is added only for a positive estimate, so a zero estimate produces no
                // time-to-completion text.
                message.AppendFormat(
                                    CultureInfo.CurrentCulture,
                                    " and an estimated time to completion is {0:hh\\:mm\\:ss}. ",
                                    e.EstimatedTimeToCompletion);
            }

            message.AppendFormat(
                                    CultureInfo.CurrentCulture,
                                    "{0}{0}The wrong element may have been selected. Would you like to continue?",
                                    Environment.NewLine);

            if (MessageBox.Show(
                    message.ToString(),
                    "Quant optimization",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question) == MessageBoxResult.No)
            {
                // "No" only requests a stop; the controls are not re-enabled here.
                this.controller.StopCalibration();
            }

            // The flag is set whatever the operator answers, so after a "Yes" later
            // insignificant-peak events in this run pass silently.
            this.userWarnedOnCalibrationPeakInsignificant = true;
        }

        /// <summary>
        /// Event raised when the calibrator starts acquiring data for energy calibration
        /// </summary>
        /// <param name="sender">Owner of the event</param>
        /// <param name="e">Event data</param>
        private void OnEnergyCalibrationAcquisitionStarted(object sender, EventArgs e)
        {
            this.EnableCalibrationControls(false);
        }

        /// <summary>
        /// Event raised when the calibrator has completed acquiring data for energy calibration
        /// </summary>
        /// <param name="sender">Owner of the event</param>
        /// <param name="e">Event data</param>
        private void OnEnergyCalibrationAcquisitionFinished(
            object sender,
            CalibrationAcquisitionFinishedEventArgs e)
        {
            if (e.Success)
            {
                // After a successful acquisition the operator must confirm before the calibration
                // proceeds. "No" cancels it and hands the controls back.
                if (MessageBox.Show(
                        "Perform Energy calibration using the acquired spectra?", 
                        "Energy calibration", 
                        MessageBoxButton.YesNo) == MessageBoxResult.No)
                {

                    e.Cancel = true;

                    this.EnableCalibrationControls(true);
                }
            }
            else
            {
                // determine if the exception on the event
                if (e.Error != null)
                {
                    // Display a message to the user
                    MessageBox.Show(
                        string.Format(
                            CultureInfo.CurrentCulture,
                            "Energy calibration acquisition did not complete successfully {0} {1}",
                            System.Environment.NewLine,
                            e.Error.Message),
                        "Energy calibration");
                }

                e.Cancel = true;

                this.EnableCalibrationControls(true);
            }
        }

        /// <summary>
        /// Event raised when the calibrator is finished with the energy calibration operation
        /// </summary>
        /// <param name="sender">Owner of the event</param>
        /// <param name="e">Event data</param>
        private void OnEnergyCalibrationFinished(object sender, CalibrationFinishedEventArgs e)
        {
            if (e.Error != null)
            {
                // Notify the user of the error
                MessageBox.Show(
                    string.Format(
                    CultureInfo.CurrentCulture,
                    "Failed to perform energy calibration:{0}{0}{1}",
                    System.Environment.NewLine,
                    e.Error.Message),
                    "Energy calibration",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
            }

            // The controls are re-enabled whether or not an Error is reported.
            this.EnableCalibrationControls(true);
        }

        private void SettingsButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens a non-modal window, so each click opens another independent
            // BeamMeasurementSettings window.
            BeamMeasurementSettings window = new BeamMeasurementSettings();
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.Show();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // The controller and settings come from OIHelper and can outlive this window. Without
            // these removals they would keep the window alive and keep calling its handlers after
            // it closes.
            settings.PropertyChanged -= OnSettingsPropertyChanged;
            settings.Capabilities.PropertyChanged -= OnCapabilitiesPropertyChanged;

            controller.BeamMeasurementAcquisitionStarted -= OnBeamMeasurementAcquisitionStarted;
            controller.BeamMeasurementAcquisitionFinished -= OnBeamMeasurementAcquisitionFinished;
            controller.BeamMeasurementResult -= OnBeamMeasurementResult;
            controller.BeamMeasurementFinished -= OnBeamMeasurementFinished;
            controller.CalibrationPeakInsignificant -= OnCalibrationPeakInsignificant;
            controller.EnergyCalibrationAcquisitionStarted -= OnEnergyCalibrationAcquisitionStarted;
            controller.EnergyCalibrationAcquisitionFinished -= OnEnergyCalibrationAcquisitionFinished;
            controller.EnergyCalibrationFinished -= OnEnergyCalibrationFinished;
            controller.PropertyChanged -= OnControllerPropertyChanged;

            base.OnClosing(e);
        }

        /// <summary>
        /// Enables/disables calibration controls in the viewmodel
        /// </summary>
        private void EnableCalibrationControls(bool enable)
        {
            // All changes are queued with BeginInvoke, so this method is callable from any thread.
            // They take effect only after the current handler, including any open prompt, has
            // returned.
            this.Dispatcher.BeginInvoke(
                        new Action(
                            () =>
                            {
                                this.StartCalibrateButton.IsEnabled = enable;
                                this.RoutineCombobox.IsEnabled = enable;
                                this.SettingsButton.IsEnabled = enable;
                                this.CalibrateElementCombo.IsEnabled = enable;
                                // Stop is always in the opposite state to the other controls, so
                                // only one of starting or stopping is possible at a time. The
                                // estimate label is cleared only when the controls are enabled.
                                this.StopCalibrateButton.IsEnabled = !enable;
                                if (enable)
                                {
                                    this.EstimateTimeLabel.Content = string.Empty;
                                }
                            }));
        }
    }
}
