/*
 * User control that drives one EDS linescan workflow. The constructor builds settings, a detector
 * list and an acquisition controller. The start and stop buttons run an acquisition whose finished
 * lines are collected in AcquiredLines. A selected line can then be processed with either an FLS
 * or a window-integral line processor. Each processing run first auto-identifies elements on the
 * line's spectrum, then swaps in the new processor through LineProcessor. When that processor
 * reports Complete, its results are written to CSV files and previewed in a message box. Most
 * state changes raise PropertyChanged because the control is its own DataContext.
 */
using NORVOLOR.Extender.Acquisition;
using NORVOLOR.Extender.Acquisition.Ed;
using NORVOLOR.Extender.Data;
using NORVOLOR.Extender.Data.Ed;
using NORVOLOR.Extender.Data.Region;
using NORVOLOR.Extender.Processing;
using NORVOLOR.Extender.Processing.Ed;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace NORVOLOR.Extender.WPF.Testharness
{
    /// <summary>
    /// Interaction logic for LinescanAcuisition.xaml
    /// </summary>
    public partial class LinescanAcquisition : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// One model per entry in the settings' IsHardwareEnabled map, built once in the
        /// constructor; SecondaryHardwareIds is always a filtered copy of this list.
        /// </summary>
        private readonly List<DetectorEnableModel> enabledDetectors;

        public event PropertyChangedEventHandler PropertyChanged;

        private EdHardwareId primaryHardwareId;

        private List<DetectorEnableModel> secondaryHardwareIds;

        private IEdLinescanAcquisitionController controller;

        private IEdSpectrum spectrum;

        private ObservableCollection<IEdLinescanAcquisitionData> acquiredLines;

        private IEdLinescanAcquisitionData selectedLine;

        /// <summary>
        /// Results of the most recent StartProcessing call, read later by the progress handler and
        /// CreateCSVFile once processing completes.
        /// </summary>
        private IReadOnlyList<IEdLinescan> elementLinescans;

        private double progressPercentage;

        private IEdLineProcessor lineProcessor;

        private IAutoIdSettings autoIdSettings;
        private IEdSpectrumProcessing spectrumProcessing;

        private string lineName;

        public LinescanAcquisition()
        {
            InitializeComponent();
            this.DataContext = this;

            // In the designer none of the factories run, so the settings, controller, detector
            // list and line collection are left unset there.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                autoIdSettings = ProcessingFactory.CreateAutoIdSettings();
                spectrumProcessing = ProcessingFactory.CreateSpectrumProcessing();

                Settings = AcquireFactory.CreateEdLinescanSettings();
                Settings.ScanSettings.FrameCount = 1;

                enabledDetectors = Settings.EdSettings.IsHardwareEnabled
                                    .Select(i => new DetectorEnableModel(i.Key, i.Value))
                                    .ToList();
                // Assigning through the property also builds SecondaryHardwareIds as every
                // detector except the primary one.
                this.PrimaryHardwareId = Settings.EdSettings.PrimaryHardwareId;

                // Create the controller
                controller = AcquireFactory.CreateEdLinescanServer();
                // Subscribed before any acquisition can start, so the first experiment's start and
                // finish events are not missed.
                controller.ExperimentStarted += OnExperimentStarted;
                controller.ExperimentFinished += OnExperimentFinished;

                acquiredLines = new ObservableCollection<IEdLinescanAcquisitionData>();
            }
        }

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void OnExperimentStarted(object sender, AcquisitionStartedEventArgs<IEdLinescanAcquisitionData> e)
        {
            Spectrum = e.Value.EdSpectrum;
            SelectedLine = e.Value;
        }

        private void OnExperimentFinished(object sender, AcquisitionFinishedEventArgs<IEdLinescanAcquisitionData> e)
        {
            var lineData = e.Value;
            if (lineData != null)
            {
                // An empty or null LineName falls back to the fixed label "EDS Data".
                if (string.IsNullOrEmpty(LineName))
                {
                    lineData.EdLine.Label = "EDS Data";
                }
                else
                {
                    lineData.EdLine.Label = LineName;
                }

                // The line is added and selected through the dispatcher so the bound collection
                // and selection change on the UI thread.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    AcquiredLines.Add(lineData);
                    SelectedLine = lineData;
                }));
            }
        }

        public string LineName
        {
            get => lineName;
            set
            {
                lineName = value;
                RaisePropertyChanged(nameof(LineName));
            }
        }

        public IEdSpectrum Spectrum
        {
            get => spectrum;
            set
            {
                spectrum = value;
                RaisePropertyChanged(nameof(Spectrum));
            }
        }

        public IEdLinescanSettings Settings { get; }

        public EdHardwareId PrimaryHardwareId
        {
            get => primaryHardwareId;
            set
            {
                // Re-assigning the same id is ignored, so the secondary list is not rebuilt and no
                // notification is raised.
                if (primaryHardwareId == value)
                {
                    return;
                }

                primaryHardwareId = value;
                RaisePropertyChanged(nameof(PrimaryHardwareId));
                // Excludes the new primary detector. For example, with detectors A, B and C and
                // primary B, the secondary list is A and C.
                this.SecondaryHardwareIds = enabledDetectors.Where(i => i.EdHardwareId != value).ToList();
            }
        }

        public IReadOnlyList<DetectorEnableModel> SecondaryHardwareIds
        {
            get => this.secondaryHardwareIds;
            set
            {
                // The setter copies the given sequence into a new list; later changes to the
                // caller's sequence do not affect this one.
                this.secondaryHardwareIds = value.ToList();
                RaisePropertyChanged(nameof(SecondaryHardwareIds));
            }
        }

        public ObservableCollection<IEdLinescanAcquisitionData> AcquiredLines => acquiredLines;

        public IEdLinescanAcquisitionData SelectedLine
        {
            get => selectedLine;
            set
            {
                selectedLine = value;
                RaisePropertyChanged(nameof(SelectedLine));
            }
        }

        private void DeleteLine(object sender, RoutedEventArgs e)
        {
            // The controller delete runs first, then EdLine is disposed and the entry is removed.
            // Selection then moves to the last remaining line, or to null when none remain.
            var line = this.selectedLine;
            if (line != null)
            {
                controller.Delete(line.EdLine);
                line.EdLine.Dispose();
                this.acquiredLines.Remove(line);
                this.SelectedLine = this.acquiredLines.LastOrDefault();
            }
        }

        private void StartFLSProcessing(IEdLinescanAcquisitionData lineData)
        {
            // Element identification runs first so the line carries its identified elements when
            // the processor starts.
            PerformAutoId(lineData);

            var FLSLineProcessor = ProcessingFactory.CreateEdLineFLSProcessor();
            var flsSettings = ProcessingFactory.CreateEdMapFLSSettings();

            try
            {
                // The processor is installed before StartProcessing so its ProgressChanged events
                // already reach OnLineProcessingProgressChanged. Any previous processor is
                // cancelled and disposed by the setter.
                LineProcessor = FLSLineProcessor;
                elementLinescans = FLSLineProcessor.StartProcessing(lineData, flsSettings);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error starting FLS processing");
            }
        }

        private void StartWindowIntegralProcessing(IEdLinescanAcquisitionData lineData)
        {
            PerformAutoId(lineData);

            var WILineProcessor = ProcessingFactory.CreateEdLineWindowIntegralProcessor();
            var settings = ProcessingFactory.CreateEdMapWindowIntegralSettings();

            try
            {
                LineProcessor = WILineProcessor;
                elementLinescans = WILineProcessor.StartProcessing(lineData, settings);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error starting window integral processing");
            }
        }

        private IEdLineProcessor LineProcessor
        {
            get => lineProcessor;
            set
            {
                if (this.lineProcessor == value)
                {
                    return;
                }

                // The old processor is cancelled, unsubscribed and only then disposed, so it can
                // no longer report progress through this handler.
                var currentLineProcessor = this.lineProcessor;
                if (currentLineProcessor != null)
                {
                    currentLineProcessor.CancelProcessing();
                    currentLineProcessor.ProgressChanged -= OnLineProcessingProgressChanged;
                    currentLineProcessor.Dispose();
                }

                lineProcessor = value;

                if (value != null)
                {
                    value.ProgressChanged += OnLineProcessingProgressChanged;
                }
            }
        }

        private void OnLineProcessingProgressChanged(object sender, ProcessingProgressEventArgs e)
        {
            this.ProgressPercentage = e.ProgressPercentage;

            // Output is produced only on the Complete state and only when a result list exists.
            // Intermediate states update ProgressPercentage alone.
            if (e.State == ProcessingProgressState.Complete && elementLinescans != null)
            {
                CreateCSVFile();

                var sb = new StringBuilder();
                foreach (var result in elementLinescans)
                {
                    sb.Append(result.Label + " ");

                    float[] dataPoints = result.GetDataValues();
                    // The preview shows at most the first 10 values of each linescan. For example,
                    // a linescan with 500 values contributes its label, 10 numbers and "....." to
                    // the message.
                    for (int i = 0; i < dataPoints.Length && i < 10; i++)
                    {
                        sb.Append(dataPoints[i].ToString("0.00", CultureInfo.CurrentCulture) + " ");
                    }

                    sb.Append(".....\n");
                }
                MessageBox.Show(sb.ToString());
            }
        }

        public double ProgressPercentage
        {
            get => progressPercentage;
            set
            {
                progressPercentage = value;
                RaisePropertyChanged(nameof(ProgressPercentage));
            }
        }

        private void PerformAutoId(IEdLinescanAcquisitionData lineData)
        {
            try
            {
                var elementNumbers = spectrumProcessing.IdentifyElements(lineData.EdSpectrum, this.autoIdSettings);

                // An empty identification result leaves the line's existing identified elements
                // untouched; otherwise they are cleared and replaced.
                if (elementNumbers.Any())
                {
                    lineData.EdLine.ClearIdentifiedElements();
                    lineData.EdLine.SetIdentifiedElements(elementNumbers, true);
                    // Peak labels are refreshed after the elements change so the spectrum's labels
                    // match the new identification.
                    this.spectrumProcessing.UpdatePeakLabels(lineData.EdSpectrum, null);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error processing spectrum");
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.LineProcessor?.CancelProcessing();
        }

        private void WindowIntegralLinescan_Click(object sender, RoutedEventArgs e)
        {
            if (this.SelectedLine != null)
            {
                StartWindowIntegralProcessing(this.SelectedLine);
            }
        }

        private void FLSLinescan_Click(object sender, RoutedEventArgs e)
        {
            if (this.selectedLine != null)
            {
                StartFLSProcessing(this.selectedLine);
            }
        }

        private void StartButton_Click(object sender, RoutedEventArgs e)
        {
            // The line runs from the StartX/StartY point to the EndX/EndY point, using the
            // LengthAndArea definition mode.
            Settings.ScanSettings.CreateLinescanRegion(
                startX, 
                startY, 
                endX, 
                endY, 
                500, 
                0.1,
                LineDefinitionMode.LengthAndArea);
            // Automatic energy range, process time and channel count are switched off, and dwell
            // timing in XY-linescan mode with a 0.1 s acquisition time is selected instead.
            Settings.EdSettings.AutoEnergyRange = false;
            Settings.EdSettings.AutoProcessTime = false;
            Settings.EdSettings.AutoNumberOfChannels = false;
            Settings.EdSettings.TimeMode = EdTimeMode.Dwell;
            Settings.EdSettings.AcquisitionMode = EdAcquireMode.XYLinescan;
            Settings.EdSettings.AcquisitionTime = TimeSpan.FromSeconds(0.1);

            Settings.EdSettings.PrimaryHardwareId = this.PrimaryHardwareId;
            // Each secondary detector is enabled or disabled according to its IsDetectorEnabled
            // flag. The primary detector is not in this list, so its state is not changed here.
            foreach (var secondaryHardware in this.secondaryHardwareIds)
            {
                Settings.EdSettings.EnableDevice(secondaryHardware.EdHardwareId, secondaryHardware.IsDetectorEnabled);
            }

            try
            {
                // Start failures are shown in a message box and do not propagate to the button
                // handler.
                controller.StartAcquisition(Settings);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Error starting linescan " + ex.Message);
            }
        }

        private void StopButton_Click(object sender, RoutedEventArgs e)
        {
            this.controller.StopAcquisition(ExperimentStopMode.NoResumeWhenComplete);
        }

        private void CreateCSVFile()
        {
            // One CSV file is written per element linescan.
            foreach (var lineScan in elementLinescans)
            {
                var sb = new StringBuilder();

                // Dwell time per pixel converted from microseconds to seconds. For example, 50 µs
                // gives 5e-5 s, so a value of 200 counts per second becomes 0.010 counts in the
                // second column.
                double deadTime = lineScan.DwellTimePerPixelMicroseconds * 1e-6;

                float[] xray = lineScan.GetDataValues();
                sb.Append("Counts per second,Counts");
                for (int i = 0; i < xray.Length; i++)
                {
                    // Each data row starts after a comma and a newline, so every line before a row
                    // ends with a trailing comma.
                    sb.Append(",\n");
                    // Invariant culture keeps '.' as the decimal separator, so the ',' column
                    // separator is never ambiguous.
                    sb.Append((xray[i]).ToString("0.000", CultureInfo.InvariantCulture));
                    sb.Append(',');
                    sb.Append((xray[i] * deadTime).ToString("0.000", CultureInfo.InvariantCulture));
                }

                sb.Append('\n');
                {
                    string path = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
                    string time = DateTime.Now.ToString(CultureInfo.InvariantCulture);
                    // Slashes and colons from the timestamp are replaced because Windows file
                    // names cannot contain them.
                    time = time.Replace('/', '_');
                    time = time.Replace(':', '_');
                    // Files go to the shared Common Documents folder, named from the timestamp and
                    // the linescan label.
                    path = path + "\\" + time + " " + lineScan.Label + ".csv";
                    using (StreamWriter sw = new StreamWriter(path))
                    {
                        sw.WriteLine(sb.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Default line endpoints read by StartButton_Click. The StartX, StartY, EndX and EndY
        /// properties get and set these fields without raising PropertyChanged.
        /// </summary>
        private double startX = 0.182654402102497;
        public double StartX
        {
            get { return this.startX; }
            set { this.startX = value; }
        }

        private double startY = 0.162943495400788;
        public double StartY
        {
            get { return this.startY; }
            set { this.startY = value; }
        }

        private double endX = 0.680683311432326;
        public double EndX
        {
            get { return this.endX; }
            set { this.endX = value; }
        }

        private double endY = 0.844940867279895;
        public double EndY
        {
            get { return this.endY; }
            set { this.endY = value; }
        }
    }
}
