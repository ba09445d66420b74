/*
 * Hosts a chord-list acquisition test window. The constructor creates a controller and settings
 * from AcquireFactory, subscribes to the controller's pixel and experiment events, fills the
 * settings with five single-chord lists and binds the window to itself. Start validates the
 * settings, checks hardware readiness and starts the acquisition. Controller events then append
 * timestamped lines to a capped log and switch the buttons. The log, clear and update methods
 * re-post themselves to the dispatcher when called off the UI thread, so events can arrive on any
 * thread.
 */
using NORVOLOR.Extender.Acquisition;
using NORVOLOR.Extender.Acquisition.Ed;
using NORVOLOR.Extender.Data;
using NORVOLOR.Extender.Processing;
using NORVOLOR.Extender.Processing.Quant;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;

namespace NORVOLOR.Extender.WPF.Testharness
{
    /// <summary>
    /// Interaction logic for EdChordListAcquisition.xaml
    /// </summary>
    public partial class EdChordListAcquisition : Window
    {
        /// <summary>
        /// Cap on retained log lines; once the cap is reached, each new line drops the oldest, so
        /// the text box shows at most the latest 5000.
        /// </summary>
        private const int MaxLogMessages = 5000;
        private readonly IEdChordListAcquisitionController controller;
        private readonly List<string> transactionLog;

        public EdChordListAcquisition()
        {
            controller = AcquireFactory.CreateEdChordListServer();
            Settings = AcquireFactory.CreateEdChordListSettings();
            transactionLog = new List<string>(MaxLogMessages);

            controller.PixelProcessed += Controller_PixelProcessed;
            controller.ExperimentStarting += Controller_ExperimentStarting;
            controller.ExperimentStarted += Controller_ExperimentStarted;
            controller.ExperimentFinished += Controller_ExperimentFinished;

            Settings.ChordLists = GetChordLists();
            Settings.AutoIdSettings.SetKnownElement(79, true);
            this.DataContext = this;

            InitializeComponent();
            // Runs after InitializeComponent because it touches the named buttons and group boxes,
            // which exist only once the XAML is loaded.
            UpdateControls();
        }

        public IEdChordListSettings Settings { get; }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling keeps the window open while acquiring, so it can close only once
            // IsAcquiring is false.
            if ((controller != null) && controller.IsAcquiring)
            {
                e.Cancel = true;
            }

            base.OnClosing(e);
        }

        /// <summary>
        /// Builds five chord lists, one chord each, all sharing the same second ChordList argument.
        /// The chords differ only in their last two arguments, which run 1 through 5.
        /// </summary>
        private static IReadOnlyList<ChordList> GetChordLists()
        {
            var chords = new[]
            {
                 new Chord(1, 1, 1),
                 new Chord(1, 2, 2),
                 new Chord(1, 3, 3),
                 new Chord(1, 4, 4),
                 new Chord(1, 5, 5),
            };
            var result = new List<ChordList>();

            foreach (var chord in chords)
            {
                result.Add(new ChordList(new[] { chord }, 0.00048828125));
            }

            return result;
        }

        private static IEnumerable<string> FormatQuantResults(IEnumerable<ISEMQuantResult> results)
        {
            foreach (var result in results)
            {
                // Only results flagged as quant lines are listed, each as symbol then weight
                // percent with two decimals, e.g. 12.3 prints as "<symbol> 12.30".
                if (result.IsQuantLine == true)
                {
                    var element = ElementProperties.GetElementSymbol(result.AtomicNumber);
                    yield return string.Format(CultureInfo.CurrentCulture, "{0} {1:F2}", element, result.WeightPercent);
                }
            }
        }

        private static string FormatQuantStatus(IPixelSEMQuantStatus pixelStatus)
        {
            // While the status is Pending, the weight-percent list is shown; any other status
            // shows its message instead.
            var resultText = pixelStatus.QuantStatus.Status == QuantAnalysisStatus.Pending ?
                "wt%=" + string.Join(", ", FormatQuantResults(pixelStatus.QuantStatus.Results)) :
                pixelStatus.QuantStatus.StatusMessage;

            // Produces lines such as "id=2 x=10, y=4, counts=5000, wt%=<symbol> 12.30", joining
            // several results with ", ".
            return string.Format(
                CultureInfo.CurrentCulture,
                "id={0} x={1}, y={2}, counts={3}, {4}",
                pixelStatus.ChordListId,
                pixelStatus.PixelX,
                pixelStatus.PixelY,
                pixelStatus.TotalNumberOfCounts,
                resultText);
        }

        private void Controller_PixelProcessed(object sender, EventArgs<IPixelSEMQuantStatus> e)
        {
            LogMessage(string.Format(CultureInfo.CurrentCulture, "PixelProcessed event: {0}.", FormatQuantStatus(e.Value)));
        }

        private void Controller_ExperimentStarting(object sender, EventArgs e)
        {
            // Off the UI thread, ClearLog and LogMessage each post themselves to the dispatcher.
            // Both posts are queued in call order at the same priority, so the clear runs before
            // this message is added.
            ClearLog();
            LogMessage("ExperimentStarting event.");
            UpdateControls();
        }

        private void Controller_ExperimentStarted(object sender, EventArgs e)
        {
            LogMessage("ExperimentStarted event.");
            UpdateControls();
        }

        private void Controller_ExperimentFinished(object sender, AcquisitionFinishedEventArgs e)
        {
            LogMessage(FormattableString.Invariant($"ExperimentFinished event: Success={e.Success}."));
            UpdateControls();
        }

        private void StartButton_Click(object sender, RoutedEventArgs e)
        {
            // Invalid settings show every validation error in one message box, and nothing is
            // started.
            var results = Settings.Validate();
            if (!results.IsValid)
            {
                _ = MessageBox.Show(string.Join(Environment.NewLine, results.ValidationErrors), Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }


            // The pile-up choice is copied into the settings only after the first validation,
            // which is why the settings are validated again before the hardware check.
            Settings.EnablePulsePileupCorrection = PileUpCheckbox.IsChecked == true;
            if (Settings.Validate().IsValid)
            {
                if (controller.IsEdHardwareReady(Settings))
                {
                    controller.StartAcquisition(Settings);
                    // Only Start is disabled here; Stop becomes enabled once the starting or
                    // started event calls UpdateControls.
                    StartButton.IsEnabled = false;
                }
                else
                {
                    _ = MessageBox.Show("IsEdHardwareReady(false)", Title, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private void StopButton_Click(object sender, RoutedEventArgs e)
        {
            // Stop is disabled at once so a second click cannot be sent while stopping;
            // ExperimentFinished later resets both buttons through UpdateControls.
            StopButton.IsEnabled = false;
            controller.StopAcquisition();
        }

        private void ClearLog()
        {
            // Called from another thread, it re-posts itself to the UI thread and returns; the
            // queued call then does the work.
            if (!this.Dispatcher.CheckAccess())
            {
                _ = this.Dispatcher.BeginInvoke(new Action(ClearLog));
                return;
            }

            transactionLog.Clear();
            TransactionLogTextBox.Text = string.Empty;
        }

        private void LogMessage(string message)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                _ = this.Dispatcher.BeginInvoke(new Action(() => LogMessage(message)));
                return;
            }

            // Removing the oldest line before each add at the cap keeps Count from ever exceeding
            // MaxLogMessages.
            if (transactionLog.Count == MaxLogMessages)
            {
                transactionLog.RemoveAt(0);
            }

            var eventTime = DateTime.Now.ToString("HH:mm:ss.fff", CultureInfo.CurrentCulture);
            var logMessage = string.Format(CultureInfo.InvariantCulture, "[{0}] {1}", eventTime, message);

            transactionLog.Add(logMessage);

            // The whole text is rebuilt from the list for every message, so each append costs time
            // in proportion to the log length, up to 5000 lines.
            TransactionLogTextBox.Text = string.Join(Environment.NewLine, transactionLog);
            TransactionLogTextBox.ScrollToEnd();
        }

        private void UpdateControls()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                _ = this.Dispatcher.BeginInvoke(new Action(UpdateControls));
                return;
            }

            // Stop is always the opposite of Start, and the processing and EDS group boxes are
            // editable only while not acquiring.
            StartButton.IsEnabled = !controller.IsAcquiring;
            StopButton.IsEnabled = !StartButton.IsEnabled;
            ProcessingGroupBox.IsEnabled = StartButton.IsEnabled;
            EDSGroupBox.IsEnabled = StartButton.IsEnabled;
        }
    }
}
