/*
 * Drives a detector control window. The constructor subscribes to the status-changed events of the
 * detector's thermal, overload, slide and optional shutter controls, then fills the labels once.
 * Each event handler queues the matching Update*StatusText method on the window's dispatcher, and
 * each of those methods ends by refreshing the shared detector-ready text. Button handlers ask the
 * control whether an action is allowed and issue it only then; the labels then follow from the
 * resulting StatusChanged events. OnClosing removes the subscriptions the constructor added,
 * removing the shutter one only when a shutter control exists.
 */
using NORVOLOR.Extender.DetectorControl;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace NORVOLOR.Extender.WPF.Testharness
{
    /// <summary>
    /// Interaction logic for DetectorControlPanel.xaml
    /// </summary>
    public partial class DetectorControlPanel : Window
    {
        /// <summary>
        /// Assigned only when the constructor receives a non-null detector; the Update methods and
        /// button handlers all read through it directly.
        /// </summary>
        private IEdDetectorControl currentDetector;
        public DetectorControlPanel(IEdDetectorControl currentDetector)
        {
            InitializeComponent();

            // With a null detector nothing is subscribed, and the labels and text boxes keep their
            // XAML content.
            if (currentDetector != null)
            {
                this.currentDetector = currentDetector;
                // Attach the event handler.
                this.currentDetector.ThermalControl.StatusChanged += this.ThermalControl_StatusChanged;
                this.currentDetector.OverloadControl.StatusChanged += this.OverloadControl_StatusChanged;
                // The shutter is optional. When it is absent, its group is collapsed and its
                // handler is not attached. UpdateShutterStatusText is called only on this branch
                // because it reads ShutterControl.Status.
                if (this.currentDetector.ShutterControl != null)
                {
                    this.currentDetector.ShutterControl.StatusChanged += this.ShutterControl_StatusChanged;
                    UpdateShutterStatusText();
                    shutterControlGroup.Visibility = Visibility.Visible;
                }
                else
                {
                    shutterControlGroup.Visibility = Visibility.Collapsed;
                }
                this.currentDetector.SlideControl.StatusChanged += this.SlideControl_StatusChanged;
                // UpdateDetectorStatusText runs directly here and then again at the end of each of
                // the four Update calls below, so the ready text is written five times during
                // construction.
                UpdateDetectorStatusText();
                UpdateOverloadStatusText();
                UpdateSlideStatusText();
                UpdateThermalStatusText();
                // The text boxes are seeded only here, unlike the labels, so later status changes
                // never overwrite what the user types. "F2" in the current culture turns a delay
                // of 1.5 into "1.50", or "1,50" under a decimal-comma culture.
                // SetOverloadValue_Click parses with the same culture.
                tbDelayValue.Text = this.currentDetector.OverloadControl.Status.OverloadDelay.ToString("F2", CultureInfo.CurrentCulture);
                tbThresholdValue.Text = this.currentDetector.OverloadControl.Status.OverloadThreshold.ToString("F2", CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Method used for Event handling on thermal control status change.
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">event args.</param>
        private void ThermalControl_StatusChanged(object sender, EventArgs e)
        {
            // BeginInvoke queues the refresh on the thread that owns the window and returns at
            // once. The control raising the event never waits for the UI, and labels are touched
            // only from their own thread. The three handlers below use the same pattern.
            _ = Dispatcher.BeginInvoke(new Action(() =>
            {
                UpdateThermalStatusText();
            }), Array.Empty<object>());
        }

        /// <summary>
        /// Method used for Event handling on overload control status change.
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">event args.</param>
        private void OverloadControl_StatusChanged(object sender, EventArgs e)
        {
            _ = Dispatcher.BeginInvoke(new Action(() =>
            {
                UpdateOverloadStatusText();
            }), Array.Empty<object>());
        }

        /// <summary>
        /// Method used for Event handling on shutter control status change.
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">event args.</param>
        private void ShutterControl_StatusChanged(object sender, EventArgs e)
        {
            _ = Dispatcher.BeginInvoke(new Action(() =>
            {
                UpdateShutterStatusText();
            }), Array.Empty<object>());
        }

        /// <summary>
        /// Method used for Event handling on slide control status change.
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">event args.</param>
        private void SlideControl_StatusChanged(object sender, EventArgs e)
        {
            _ = Dispatcher.BeginInvoke(new Action(() =>
            {
                UpdateSlideStatusText();
            }), Array.Empty<object>());
        }

        /// <summary>
        /// Update the Detector status texts.
        /// </summary>
        private void UpdateDetectorStatusText()
        {
            // bool.ToString ignores the culture argument, so the label always shows "True" or
            // "False", next to the free-text description.
            lbDetectorStatus.Content = currentDetector.DetectorStatus.IsDetectorReady.ToString(CultureInfo.CurrentCulture);
            tbDetectorDescription.Text = currentDetector.DetectorStatus.StatusDescription;
        }

        /// <summary>
        /// Update the Slide status texts.
        /// </summary>
        private void UpdateSlideStatusText()
        {
            // Any enum value not listed falls to "Unknown", while "Indeterminate Position" is
            // shown only for the explicit no-information state.
            switch (currentDetector.SlideControl.Status.PositionState)
            {
                case DetectorSlidePositionState.FullInserted:
                    lbSlidePosition.Content = "Fully Inserted";
                    break;
                case DetectorSlidePositionState.FullRetracted:
                    lbSlidePosition.Content = "Fully Retracted";
                    break;
                case DetectorSlidePositionState.NoPositionInformation:
                    lbSlidePosition.Content = "Indeterminate Position";
                    break;
                default:
                    lbSlidePosition.Content = "Unknown";
                    break;
            }
            switch (currentDetector.SlideControl.Status.Activity)
            {
                case DetectorSlideActivity.NotMoving:
                    lbSlideActivity.Content = "Not Moving";
                    break;
                case DetectorSlideActivity.MovingIn:
                    lbSlideActivity.Content = "Moving In";
                    break;
                case DetectorSlideActivity.MovingOut:
                    lbSlideActivity.Content = "Moving Out";
                    break;
                case DetectorSlideActivity.MovingOutAutoRetract:
                    lbSlideActivity.Content = "Auto Retracting";
                    break;
                default:
                    lbSlideActivity.Content = "Unknown";
                    break;
            }
            // Every Update method ends this way, so any single sub-status event also refreshes the
            // detector-ready label and description.
            UpdateDetectorStatusText();
        }

        /// <summary>
        /// Update the Shutter status texts.
        /// </summary>
        private void UpdateShutterStatusText()
        {
            // When the shutter reports it is disabled, the label is not touched and keeps its last
            // text.
            if (currentDetector.ShutterControl.Status.Enabled)
            {
                switch (currentDetector.ShutterControl.Status.State)
                {
                    case DetectorShutterState.Closed:
                        lbShutterStatus.Content = "Closed";
                        break;
                    case DetectorShutterState.Open:
                        lbShutterStatus.Content = "Open";
                        break;
                    case DetectorShutterState.Fault:
                        lbShutterStatus.Content = "Fault";
                        break;
                    case DetectorShutterState.OverLoadClosed:
                        lbShutterStatus.Content = "Closed due to overload";
                        break;
                    default:
                        lbShutterStatus.Content = "Unknown";
                        break;
                }
            }
            UpdateDetectorStatusText();
        }

        /// <summary>
        /// Update the Overload Control status texts.
        /// </summary>
        private void UpdateOverloadStatusText()
        {
            if (currentDetector.OverloadControl.Status.OverloadDetectionEnabled)
            {
                lbOverloadProtection.Content = "Enabled";
            }
            else
            {
                lbOverloadProtection.Content = "Disabled";
            }
            // These labels show the values the device reports back, which can differ from the text
            // boxes when a set was refused.
            lbOverloadDelay.Content = currentDetector.OverloadControl.Status.OverloadDelay.ToString("F2", CultureInfo.CurrentCulture);
            lbOverloadThreshold.Content = currentDetector.OverloadControl.Status.OverloadThreshold.ToString("F2", CultureInfo.CurrentCulture);
            // NoInformation and any value not listed both display "Unknown".
            switch (currentDetector.OverloadControl.Status.LowMagInterlock)
            {
                case LowMagInterlock.Enabled:
                    lbInterlockStatus.Content = "Enabled";
                    break;
                case LowMagInterlock.Disabled:
                    lbInterlockStatus.Content = "Disabled";
                    break;
                case LowMagInterlock.NoInformation:
                default:
                    lbInterlockStatus.Content = "Unknown";
                    break;
            }
            UpdateDetectorStatusText();
        }

        /// <summary>
        /// Update the Thermal control status texts.
        /// </summary>
        private void UpdateThermalStatusText()
        {
            // The operating state is shown by its enum member name, with no mapping to friendlier
            // text.
            lbOperatingStatus.Content = currentDetector.ThermalControl.Status.OperatingState.ToString();
            UpdateDetectorStatusText();
        }

        /// <summary>
        /// The drive, stop, operate, standby, open and close handlers do nothing when their Can*
        /// check fails, and none of them refreshes labels itself; the display changes only when the
        /// control raises StatusChanged.
        /// </summary>
        private void MoveIn(object sender, RoutedEventArgs e)
        {
            if (currentDetector.SlideControl.CanDriveIn())
            {
                currentDetector.SlideControl.DriveIn();
            }
        }

        private void MoveOut(object sender, RoutedEventArgs e)
        {
            if (currentDetector.SlideControl.CanDriveOut())
            {
                currentDetector.SlideControl.DriveOut();
            }
        }

        private void MoveStop(object sender, RoutedEventArgs e)
        {
            if (currentDetector.SlideControl.CanStop())
            {
                currentDetector.SlideControl.Stop();
            }
        }

        private void Operate_Click(object sender, RoutedEventArgs e)
        {
            if (currentDetector.ThermalControl.CanEnterAutomaticMode())
            {
                currentDetector.ThermalControl.EnterAutomaticMode();
            }
        }

        private void Standby_Click(object sender, RoutedEventArgs e)
        {
            if (currentDetector.ThermalControl.CanEnterStandbyMode())
            {
                currentDetector.ThermalControl.EnterStandbyMode();
            }
        }

        private void Open_Click(object sender, RoutedEventArgs e)
        {
            if (currentDetector.ShutterControl.CanOpenShutter())
            {
                currentDetector.ShutterControl.OpenShutter();
            }
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            if (currentDetector.ShutterControl.CanCloseShutter())
            {
                currentDetector.ShutterControl.CloseShutter();
            }
        }

        private void ToggleOverloadProtection_Click(object sender, RoutedEventArgs e)
        {
            if (currentDetector.OverloadControl.CanToggleOverloadDetection())
            {
                // The requested state is the opposite of the reported one: currently enabled sends
                // false, currently disabled sends true.
                if (!currentDetector.OverloadControl.Status.OverloadDetectionEnabled)
                {
                    currentDetector.OverloadControl.ToggleOverloadDetection(true);
                }
                else
                {
                    currentDetector.OverloadControl.ToggleOverloadDetection(false);
                }
            }
            // Refreshed directly, even when toggling was refused, so the label shows the state
            // read back now instead of waiting for an event.
            UpdateOverloadStatusText();
        }

        private void SetOverloadValue_Click(object sender, RoutedEventArgs e)
        {
            // Parses with the current culture to match the "F2" text written in the constructor;
            // non-numeric or empty input is ignored and neither value is set.
            if (!float.TryParse(this.tbDelayValue.Text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out var delayValue)
                || !float.TryParse(this.tbThresholdValue.Text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out var thresholdValue))
            {
                // Returning before either set means an unparsable threshold also blocks a valid
                // delay. With AllowThousands under an English culture, "1,000.5" parses to 1000.5.
                return;
            }

            // Delay and threshold are checked and applied independently. A refused threshold
            // leaves the old threshold in place while a new delay is still applied, and the
            // refresh below shows both values as the device reports them.
            if (currentDetector.OverloadControl.CanSetOverloadDelay(delayValue))
            {
                currentDetector.OverloadControl.SetOverloadDelay(delayValue);
            }
            if (currentDetector.OverloadControl.CanSetOverloadThreshold(thresholdValue))
            {
                currentDetector.OverloadControl.SetOverloadThreshold(thresholdValue);
            }
            UpdateOverloadStatusText();
        }

        /// <summary>
        /// Unsubscribing stops the detector's events from holding a reference to this closed window
        /// and from queuing updates to it. The shutter null check matches the constructor's.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (currentDetector != null)
            {
                // Detach the event handler.
                this.currentDetector.ThermalControl.StatusChanged -= this.ThermalControl_StatusChanged;
                this.currentDetector.OverloadControl.StatusChanged -= this.OverloadControl_StatusChanged;
                if (currentDetector.ShutterControl != null)
                {
                    this.currentDetector.ShutterControl.StatusChanged -= this.ShutterControl_StatusChanged;
                }
                this.currentDetector.SlideControl.StatusChanged -= this.SlideControl_StatusChanged;
            }
            base.OnClosing(e);
        }
    }
}
