/*
 * Hosts a WPF test panel that configures, runs and post-processes an XSync-synchronized ED map
 * acquisition, acting as its own binding source. The constructor builds the settings and a
 * controller, subscribes to its experiment, pause/resume and frame events, and starts a two-second
 * timer that polls controller diagnostics. Edits to width, height or synchronization mode each
 * rerun FixUpSettings, which rewrites dwell times, line counts and the acquisition region. The
 * start button copies detector and timing choices into the ED settings, validates them and starts
 * acquisition. Finished maps are collected for selection or deletion, and the data captured at
 * experiment start can be auto-identified and passed to FLS or window-integral processing, whose
 * progress feeds a bound percentage.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace NORVOLOR.Extender.WPF.Testharness
{
    /// <summary>
    /// Interaction logic for XSyncMapAcquisition.xaml
    /// </summary>
    public partial class XSyncMapAcquisition : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// One model per entry of the settings' IsHardwareEnabled map; this is the full detector
        /// set from which the secondary list is filtered whenever the primary id changes.
        /// </summary>
        private readonly List<DetectorEnableModel> enabledDetectors;
        private Data.Ed.EdHardwareId primaryHardwareId;
        /// <summary>
        /// Every enabled-detector model except the primary; StartButton_Click writes each one's
        /// enable flag back into the ED settings.
        /// </summary>
        private List<DetectorEnableModel> secondaryHardwareIds;
        private Acquisition.XSync.IXSyncEdMapAcquisitionController controller;
        private Data.Ed.IEdSpectrum spectrum;
        private bool isPaused;
        private string pauseResumeState;
        private int completedFrames;
        private ObservableCollection<Data.Ed.IEdMap> acquiredMaps;
        private Data.Ed.IEdMap selectedMap;
        private IReadOnlyList<Data.Image.IEdMapImage> elementMaps;
        private double progressPercentage;
        /// <summary>
        /// Captured when an experiment starts and kept afterwards, so the processing buttons work
        /// on the most recently started acquisition.
        /// </summary>
        private Data.Ed.IEdMapAcquisitionData mapData;
        private Processing.Ed.IEdMapProcessor mapProcessor;
        private readonly Processing.IAutoIdSettings autoIdSettings;
        private readonly Processing.Ed.IEdSpectrumProcessing spectrumProcessing;
        /// <summary>
        /// Runs on the UI dispatcher, so its Tick handler may update bound properties and labels
        /// directly.
        /// </summary>
        private DispatcherTimer dispatcherTimer;
        private double mapWidth_Pixels;
        /// <summary>
        /// Backing fields for the diagnostic properties, which expose them as int and convert on
        /// each get and set.
        /// </summary>
        private uint diagnosticFrameCount;
        private ushort diagnosticLineCount;
        private uint diagnosticPixelCount;
        private Acquisition.XSync.SynchronizationStates diagnosticSynchronizationState;
        private string experimentStatus;
        private string mapName;
        private int heightPixels;

        public XSyncMapAcquisition()
        {
            InitializeComponent();
            DataContext = this;

            autoIdSettings = Processing.ProcessingFactory.CreateAutoIdSettings();

            // In the designer, no processing, settings, controller or timer objects are created,
            // so those members stay null there.
            if (DesignerProperties.GetIsInDesignMode(this) == false)
            {
                spectrumProcessing = Processing.ProcessingFactory.CreateSpectrumProcessing();
                Settings = Acquisition.AcquireFactory.CreateXSyncEdMapSettings();
                // The mode is set before the width because the width setter runs FixUpSettings,
                // which branches on the mode.
                Settings.XSyncSettings.SynchronizationMode = Acquisition.XSync.XSyncMode.LineSync;
                // The width changes from 0 to 120 here, so the setter already runs FixUpSettings
                // once, building a 1×1 region with pixel size 1/120.
                MapWidth_Pixels = 120;
                FixUpSettings();
                Settings.XSyncSettings.FrameCount = 1;
                Settings.XSyncSettings.CalibratedFieldWidthmm = 180;
                // Built before PrimaryHardwareId is assigned, because that setter filters this
                // list to fill SecondaryHardwareIds; it only does so when the id differs from the
                // field's current value.
                enabledDetectors = Settings.EdSettings.IsHardwareEnabled.Select(i => new DetectorEnableModel(i.Key, i.Value)).ToList();
                PrimaryHardwareId = Settings.EdSettings.PrimaryHardwareId;

                controller = Acquisition.AcquireFactory.CreateXSyncEdMapServer();
                controller.ExperimentStarting += this.ExperimentStarting;
                controller.ExperimentStarted += OnExperimentStarted;
                controller.ExperimentFinished += OnExperimentFinished;
                controller.PauseRequested += OnPauseRequested;
                controller.ResumeRequested += OnResumeRequested;
                controller.FrameCompleted += OnFrameCompleted;

                acquiredMaps = new ObservableCollection<Data.Ed.IEdMap>();
                ExperimentStatus = string.Empty;

                dispatcherTimer = new DispatcherTimer();
                dispatcherTimer.Interval = TimeSpan.FromMilliseconds(2000);
                dispatcherTimer.Tick += DispatcherTimer_Tick;
                dispatcherTimer.Start();
            }
        }

        /// <summary>
        /// Rewrites the mode-dependent settings and the acquisition region in normalized field
        /// units, where the longer side of the region is 1.0 and the pixel size is 1 divided by the
        /// map width. Modes outside the three handled keep a 1×1 region and the height-based
        /// inputs.
        /// </summary>
        private void FixUpSettings()
        {
            var pixelSize = 1.0 / MapWidth_Pixels;
            var regionSize = new Size(1, 1);
            var showLines = false;
            if (Settings.XSyncSettings.SynchronizationMode == Acquisition.XSync.XSyncMode.LineSync)
            {
                Settings.XSyncSettings.LineSync.BinFactorY = 17;
                // Each map row is binned from BinFactorY scan lines, so a width of 120 gives 120 ×
                // 17 = 2040 lines per frame.
                Settings.XSyncSettings.LineSync.LinesPerFrame = (int)MapWidth_Pixels * Settings.XSyncSettings.LineSync.BinFactorY;
                Settings.XSyncSettings.LineSync.DwellTimeMicroSeconds = 45;
                showLines = true;
            }
            else if (Settings.XSyncSettings.SynchronizationMode == Acquisition.XSync.XSyncMode.PixelSync)
            {
                Settings.XSyncSettings.SyncSettings.DwellTimeMicroSeconds = 1638;
                // Assigning through the property re-enters FixUpSettings once; the nested call
                // sees a positive height, builds the region, and the outer call then continues.
                if (HeightPixels <= 0)
                {
                    HeightPixels = 120;
                }
                // The region keeps the requested aspect ratio: width 120 and height 240 give a 0.5
                // × 1 region, while height 60 gives 1 × 0.5.
                if (HeightPixels > MapWidth_Pixels)
                {
                    regionSize = new Size((double)MapWidth_Pixels / HeightPixels, 1);
                }
                else
                {
                    regionSize = new Size(1, HeightPixels / MapWidth_Pixels);
                }
            }
            else if (Settings.XSyncSettings.SynchronizationMode == Acquisition.XSync.XSyncMode.Master)
            {
                Settings.XSyncSettings.SyncSettings.DwellTimeMicroSeconds = 45;
                if (HeightPixels <= 0)
                {
                    HeightPixels = 120;
                }
                if (HeightPixels > MapWidth_Pixels)
                {
                    regionSize = new Size((double)MapWidth_Pixels / HeightPixels, 1);
                }
                else
                {
                    regionSize = new Size(1, HeightPixels / MapWidth_Pixels);
                }
            }
            // Only LineSync shows the lines-per-frame and line-sync inputs; every other mode shows
            // the height input instead.
            ShowLinesOrPixelsPerFrame(showLines);
            if (Settings.XSyncSettings.SynchronizationMode == Acquisition.XSync.XSyncMode.PixelSync)
            {
                DwellTimeGroup.Visibility = Visibility.Collapsed;
            }
            else
            {
                DwellTimeGroup.Visibility = Visibility.Visible;
            }
            Settings.XSyncSettings.AcquisitionRegion.CreateRectangleRegion(new Rect(regionSize), pixelSize);
        }

        /// <summary>
        /// Polls the controller every two seconds; the counts go through the bound diagnostic
        /// properties, while a null result writes "N/A" straight into the labels.
        /// </summary>
        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            var diagnostics = controller.GetDiagnostics();
            if (diagnostics != null)
            {
                DiagnosticFrameCount = (int)diagnostics.FrameCount;
                DiagnosticLineCount = diagnostics.LineCount;
                DiagnosticPixelCount = (int)diagnostics.PixelCount;
                DiagnosticSynchronizationState = diagnostics.SynchronizationStates.ToString();
            }
            else
            {
                lblFrameCount.Content = "N/A";
                lblLineCount.Content = "N/A";
                lblPixelCount.Content = "N/A";
                lblSyncState.Content = "N/A";
            }
        }

        private void ShowLinesOrPixelsPerFrame(bool showLines)
        {
            if (showLines)
            {
                HeightPixelsTitle.Visibility = Visibility.Collapsed;
                HeightPixel.Visibility = Visibility.Collapsed;
                LinesPerFrameTitle.Visibility = Visibility.Visible;
                LinesPerFrame.Visibility = Visibility.Visible;
                LineSyncGroup.Visibility = Visibility.Visible;
            }
            else
            {
                HeightPixelsTitle.Visibility = Visibility.Visible;
                HeightPixel.Visibility = Visibility.Visible;
                LinesPerFrameTitle.Visibility = Visibility.Collapsed;
                LinesPerFrame.Visibility = Visibility.Collapsed;
                LineSyncGroup.Visibility = Visibility.Collapsed;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the change notification that WPF bindings listen to; with no subscriber the
        /// null-conditional call does nothing.
        /// </summary>
        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Prepares and starts one acquisition: it rebuilds the LineSync region from the current
        /// line count, resets the progress and result state, copies detector and timing choices
        /// into the ED settings, and starts only if validation passes.
        /// </summary>
        private void StartButton_Click(object sender, RoutedEventArgs e)
        {
            var pixelSize = 1.0 / MapWidth_Pixels;
            if (Settings.XSyncSettings.SynchronizationMode == Acquisition.XSync.XSyncMode.LineSync)
            {
                // The line count is divided by the bin factor in integer arithmetic before
                // dividing by the width: 2040 / 17 = 120, and 120 / 120 = 1.0 gives a full-height
                // region, while 1020 lines give 0.5. Any result above 1.0 would exceed the field,
                // so the start is refused.
                var heightOfFieldInPixels = (Settings.XSyncSettings.LineSync.LinesPerFrame / Settings.XSyncSettings.LineSync.BinFactorY) / MapWidth_Pixels;
                if (heightOfFieldInPixels > 1.0)
                {
                    MessageBox.Show($"Invalid height {heightOfFieldInPixels}");
                    return;
                }
                var regionSize = new Size(1, heightOfFieldInPixels);
                Settings.XSyncSettings.AcquisitionRegion.CreateRectangleRegion(new Rect(regionSize), pixelSize);
            }

            PauseResumeState = string.Empty;
            // Setting false notifies the controller only if the panel was paused, because the
            // setter acts only on a change.
            IsPaused = false;
            CompletedFrames = 0;
            // Clearing the element maps disposes every image from the previous processing run.
            ElementMaps = null;
            ProgressPercentage = 0;

            var edSettings = Settings.EdSettings;
            var xsyncSettings = Settings.XSyncSettings;

            foreach (var detector in secondaryHardwareIds)
            {
                edSettings.EnableDevice(detector.EdHardwareId, detector.IsDetectorEnabled);
            }

            edSettings.PrimaryHardwareId = primaryHardwareId;
            if (xsyncSettings.SynchronizationMode == Acquisition.XSync.XSyncMode.LineSync)
            {
                edSettings.AcquisitionMode = Acquisition.Ed.EdAcquireMode.Time;
                // One tick is 100 ns, so multiplying microseconds by 10 gives ticks: a 45 µs dwell
                // becomes 450 ticks per pixel.
                edSettings.AcquisitionTime = TimeSpan.FromTicks((long)(xsyncSettings.LineSync.DwellTimeMicroSeconds * 10000.0 / 1000.0));
                edSettings.TimeMode = Acquisition.Ed.EdTimeMode.LiveTime;
                // Only LineSync marks the ED side as a synchronization slave; PixelSync and Master
                // both clear the flag.
                edSettings.SynchronizationModeSlave = true;
            }
            else if (xsyncSettings.SynchronizationMode == Acquisition.XSync.XSyncMode.PixelSync)
            {
                edSettings.AcquisitionMode = Acquisition.Ed.EdAcquireMode.Time;
                edSettings.AcquisitionTime = TimeSpan.FromTicks((long)(xsyncSettings.SyncSettings.DwellTimeMicroSeconds * 10000.0 / 1000.0));
                edSettings.TimeMode = Acquisition.Ed.EdTimeMode.LiveTime;
                edSettings.SynchronizationModeSlave = false;
            }
            else if (xsyncSettings.SynchronizationMode == Acquisition.XSync.XSyncMode.Master)
            {
                edSettings.AcquisitionMode = Acquisition.Ed.EdAcquireMode.Time;
                edSettings.AcquisitionTime = TimeSpan.FromTicks((long)(xsyncSettings.SyncSettings.DwellTimeMicroSeconds * 10000.0 / 1000.0));
                edSettings.TimeMode = Acquisition.Ed.EdTimeMode.LiveTime;
                edSettings.SynchronizationModeSlave = false;
            }

            var validationResults = Settings.Validate();
            if (!validationResults.IsValid)
            {
                // Each validation error goes on its own line, and the acquisition is not started.
                MessageBox.Show(string.Join(Environment.NewLine, validationResults.ValidationErrors), "Invalid acquisition settings");
                return;
            }
            controller.StartAcquisition(Settings);
        }

        private void StopButton_Click(object sender, RoutedEventArgs e)
        {
            controller.StopAcquisition();
        }

        /// <summary>
        /// Stores the spectrum and the acquisition data as they arrive; only the status text is
        /// queued through BeginInvoke onto the control's dispatcher.
        /// </summary>
        private void OnExperimentStarted(object sender, Acquisition.AcquisitionStartedEventArgs<Data.Ed.IEdMapAcquisitionData> e)
        {
            Spectrum = e.Value.EdSpectrum;
            mapData = e.Value;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ExperimentStatus = "Experiment Started";
            }));
        }

        private void ExperimentStarting(object sender, Acquisition.AcquisitionStartingEventArgs<Data.Ed.IEdMapAcquisitionData> e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ExperimentStatus = "Experiment Starting";
            }));
        }

        /// <summary>
        /// Ignores a finish that carries no map; otherwise labels it with the map name, or "EDS
        /// Data" when that is null or empty, then adds and selects it on the dispatcher thread.
        /// </summary>
        private void OnExperimentFinished(object sender, Acquisition.AcquisitionFinishedEventArgs<Data.Ed.IEdMapAcquisitionData> e)
        {
            var newMap = e.Value?.EdMap;
            if (newMap != null)
            {
                if (string.IsNullOrEmpty(MapName))
                {
                    newMap.Label = "EDS Data";
                }
                else
                {
                    newMap.Label = MapName;
                }
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    acquiredMaps.Add(newMap);
                    SelectedMap = newMap;
                    ExperimentStatus = "Experiment Finished";
                }));
            }
        }

        public Data.Ed.IEdSpectrum Spectrum
        {
            get { return this.spectrum; }
            set
            {
                this.spectrum = value;
                RaisePropertyChanged(nameof(Spectrum));
            }
        }

        public Acquisition.XSync.IXSyncEdMapSettings Settings { get; }

        /// <summary>
        /// A change of primary detector rebuilds the secondary list, so the primary never appears
        /// among the detectors whose enable flag is written at start.
        /// </summary>
        public Data.Ed.EdHardwareId PrimaryHardwareId
        {
            get { return primaryHardwareId; }
            set
            {
                if (this.primaryHardwareId != value)
                {
                    this.primaryHardwareId = value;
                    RaisePropertyChanged(nameof(PrimaryHardwareId));

                    SecondaryHardwareIds = enabledDetectors.Where(i => i.EdHardwareId != value).ToList();
                }
            }
        }
        public IReadOnlyList<DetectorEnableModel> SecondaryHardwareIds
        {
            get { return secondaryHardwareIds; }
            set
            {
                // ToList copies the incoming sequence into a new list, so later changes to the
                // caller's collection do not reach this field.
                secondaryHardwareIds = value.ToList();
                RaisePropertyChanged(nameof(SecondaryHardwareIds));
            }
        }

        /// <summary>
        /// Only records that the controller asked for a pause; the IsPaused flag and the controller
        /// notification are handled by the IsPaused setter.
        /// </summary>
        private void OnPauseRequested(object sender, Acquisition.XSync.PauseScanEventArgs e)
        {
            PauseResumeState = "Pause requested";
        }
        private void OnResumeRequested(object sender, Acquisition.XSync.ResumeScanEventArgs e)
        {
            PauseResumeState = "Resume requested";
        }

        public bool IsPaused
        {
            get { return isPaused; }
            // Each change is passed to the controller through NotifyPauseResume; assigning the
            // current value again sends nothing.
            set
            {
                if (isPaused != value)
                {
                    isPaused = value;
                    RaisePropertyChanged(nameof(IsPaused));
                    controller.NotifyPauseResume(value);
                }
            }
        }
        public string PauseResumeState
        {
            get { return pauseResumeState; }
            set
            {
                if (pauseResumeState != value)
                {
                    pauseResumeState = value;
                    RaisePropertyChanged(nameof(PauseResumeState));
                }
            }
        }

        /// <summary>
        /// Shows the frame number reported by the controller as the completed-frame count.
        /// </summary>
        private void OnFrameCompleted(object sender, Acquisition.XSync.FrameCompletedEventArgs e)
        {
            CompletedFrames = e.FrameNumber;
        }
        public int CompletedFrames
        {
            get { return completedFrames; }
            set
            {
                if (completedFrames != value)
                {
                    completedFrames = value;
                    RaisePropertyChanged(nameof(CompletedFrames));
                }
            }
        }
        public ObservableCollection<Data.Ed.IEdMap> AcquiredMaps { get { return acquiredMaps; } }
        public Data.Ed.IEdMap SelectedMap
        {
            get { return selectedMap; }
            set
            {
                selectedMap = value;
                RaisePropertyChanged(nameof(SelectedMap));
            }
        }
        /// <summary>
        /// Every change of width reruns FixUpSettings, so dwell time, line count and region stay
        /// consistent with the new width.
        /// </summary>
        public double MapWidth_Pixels
        {
            get { return mapWidth_Pixels; }
            set
            {
                if (mapWidth_Pixels != value)
                {
                    mapWidth_Pixels = value;
                    FixUpSettings();
                    RaisePropertyChanged(nameof(MapWidth_Pixels));
                }
            }
        }

        public int DiagnosticFrameCount
        {
            get { return (int)diagnosticFrameCount; }
            set
            {
                // The int value is cast to uint, so a negative value wraps around to a large
                // unsigned number in the default unchecked context.
                diagnosticFrameCount = (uint)value;
                RaisePropertyChanged(nameof(DiagnosticFrameCount));
            }
        }
        public int DiagnosticLineCount
        {
            get { return diagnosticLineCount; }
            set
            {
                // Stored as ushort, so values above 65535 keep only their low 16 bits.
                diagnosticLineCount = (ushort)value;
                RaisePropertyChanged(nameof(DiagnosticLineCount));
            }
        }
        public int DiagnosticPixelCount
        {
            get { return (int)diagnosticPixelCount; }
            set
            {
                diagnosticPixelCount = (uint)value;
                RaisePropertyChanged(nameof(DiagnosticPixelCount));
            }
        }
        /// <summary>
        /// Converts the enum through its name both ways; a string that fails to parse sets the
        /// field to the enum's default value and raises no change notification.
        /// </summary>
        public string DiagnosticSynchronizationState
        {
            get { return diagnosticSynchronizationState.ToString(); }
            set
            {
                if (Enum.TryParse(value, out diagnosticSynchronizationState))
                {
                    RaisePropertyChanged(nameof(DiagnosticSynchronizationState));
                }
            }
        }
        public string ExperimentStatus
        {
            get { return experimentStatus; }
            set
            {
                experimentStatus = value;
                RaisePropertyChanged(nameof(ExperimentStatus));
            }
        }
        /// <summary>
        /// Like the width, each change reruns FixUpSettings; the height only affects the region in
        /// PixelSync and Master modes.
        /// </summary>
        public int HeightPixels
        {
            get { return heightPixels; }
            set
            {
                if (heightPixels != value)
                {
                    heightPixels = value;
                    FixUpSettings();
                    RaisePropertyChanged(nameof(HeightPixels));
                }
            }
        }
        /// <summary>
        /// Reads and writes the mode directly on the settings, then reruns FixUpSettings to rebuild
        /// the mode-specific values and visibility.
        /// </summary>
        public Acquisition.XSync.XSyncMode SynchronizationMode
        {
            get { return Settings.XSyncSettings.SynchronizationMode; }
            set
            {
                Settings.XSyncSettings.SynchronizationMode = value;
                FixUpSettings();
                RaisePropertyChanged(nameof(MapWidth_Pixels));
            }
        }
        public string MapName
        {
            get { return mapName; }
            set
            {
                mapName = value;
                RaisePropertyChanged(nameof(MapName));
            }
        }

        /// <summary>
        /// Deletes the selected map in a fixed order: through the controller, then dispose, then
        /// remove from the list. Selection moves to the last remaining map, or to null once the
        /// list is empty.
        /// </summary>
        private void DeleteMapButton_Click(object sender, RoutedEventArgs e)
        {
            var theMap = SelectedMap;

            if (theMap != null)
            {
                controller.Delete(theMap);
                theMap.Dispose();
                acquiredMaps.Remove(theMap);
                SelectedMap = acquiredMaps.LastOrDefault();
            }
        }

        /// <summary>
        /// Auto-identification runs first, so the map carries identified elements before the
        /// processor starts. Assigning MapProcessor cancels and disposes any earlier processor and
        /// subscribes to progress before StartProcessing runs. If StartProcessing throws, the new
        /// processor stays assigned and the error is shown in a message box.
        /// </summary>
        private void StartFLSProcessing(Data.Ed.IEdMapAcquisitionData mapData)
        {
            PerformAutoId(mapData);
            var processor = Processing.ProcessingFactory.CreateEdMapFLSProcessor();
            var processingSettings = Processing.ProcessingFactory.CreateEdMapFLSSettings();

            try
            {
                MapProcessor = processor;
                ElementMaps = processor.StartProcessing(mapData, processingSettings);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error starting FLS processing");
            }
        }
        /// <summary>
        /// Follows the same sequence as FLS processing, using the window-integral processor and
        /// settings.
        /// </summary>
        private void StartWindowIntegralProcessing(Data.Ed.IEdMapAcquisitionData mapData)
        {
            PerformAutoId(mapData);
            var processor = Processing.ProcessingFactory.CreateEdMapWindowIntegralProcessor();
            var processingSettings = Processing.ProcessingFactory.CreateEdMapWindowIntegralSettings();

            try
            {
                MapProcessor = processor;
                ElementMaps = processor.StartProcessing(mapData, processingSettings);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error starting window integral processing");
            }
        }

        /// <summary>
        /// Owns the active processor. Replacing it cancels the old one, unhooks its progress
        /// handler and disposes it, in that order, before hooking the new one; assigning the same
        /// instance does nothing.
        /// </summary>
        private Processing.Ed.IEdMapProcessor MapProcessor
        {
            get { return mapProcessor; }
            set
            {
                if (mapProcessor != value)
                {
                    var theValue = mapProcessor;
                    if (theValue != null)
                    {
                        theValue.CancelProcessing();
                        theValue.ProgressChanged -= OnProcessingProgressChanged;
                        theValue.Dispose();
                    }
                    mapProcessor = value;
                    if (value != null)
                    {
                        value.ProgressChanged += OnProcessingProgressChanged;
                    }                    
                }
            }
        }

        /// <summary>
        /// Updates the progress bar on every report. On completion it applies automatic brightness
        /// to each element map, then reads the first image's per-second values and the live times
        /// at the same bin factor and sums their per-pixel products over width × height pixels.
        /// </summary>
        private void OnProcessingProgressChanged(object sender, Processing.Ed.ProcessingProgressEventArgs e)
        {
            ProgressPercentage = e.ProgressPercentage;
            if (e.State == Processing.Ed.ProcessingProgressState.Completed)
            {
                elementMaps.ToList().ForEach(i => i.AutoBrightness());
                // OfType skips null entries, so first is the first non-null image, or null when
                // there is none.
                var first = elementMaps.OfType<Data.Image.IEdMapImage>().FirstOrDefault();
                if (first != null)
                {
                    var num = first.Height * first.Width;
                    var perSecond = new float[num];
                    first.GetData(perSecond);

                    var liveTimes = new float[num];
                    mapData.EdMap.GetLiveTimes(first.BinFactor, liveTimes);
                    var total_counts = Enumerable.Range(0, num).Sum(i => perSecond[i] * liveTimes[i]);
                }
            }
        }

        public double ProgressPercentage
        {
            get { return progressPercentage; }
            set
            {
                progressPercentage = value;
                RaisePropertyChanged(nameof(ProgressPercentage));
            }
        }

        /// <summary>
        /// Replacing the list disposes every image in the previous one, so code must not hold
        /// earlier images after a new run or after a reset to null. Assigning the same list does
        /// nothing.
        /// </summary>
        public IReadOnlyList<Data.Image.IEdMapImage> ElementMaps
        {
            get { return this.elementMaps; }
            set
            {
                if (this.elementMaps != value)
                {
                    var currentMaps = elementMaps;
                    if (currentMaps != null)
                    {
                        currentMaps.ToList().ForEach(i => i.Dispose());
                    }
                    this.elementMaps = value;
                    RaisePropertyChanged(nameof(ElementMaps));
                } 
            }
        }

        /// <summary>
        /// Identifies elements from the acquisition's spectrum. The map's identified elements are
        /// cleared and replaced only when at least one element is found, so an empty result leaves
        /// the previous identification in place. Any exception is shown in a message box.
        /// </summary>
        private void PerformAutoId(Data.Ed.IEdMapAcquisitionData mapData)
        {
            try
            {
                var elements = spectrumProcessing.IdentifyElements(mapData.EdSpectrum, autoIdSettings);
                if (elements.Any())
                {
                    mapData.EdMap.ClearIdentifiedElements();
                    mapData.EdMap.SetIdentifiedElements(elements, true);
                    spectrumProcessing.UpdatePeakLabels(mapData.EdSpectrum, identifiedElements: null);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error processing spectrum");
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing when no processor has been started.
            MapProcessor?.CancelProcessing();
        }

        private void WindowIntegral_Click(object sender, RoutedEventArgs e)
        {
            // mapData is first set by OnExperimentStarted, so before any experiment starts this
            // click does nothing.
            if (mapData != null)
            {
                StartWindowIntegralProcessing(mapData);
            }
        }

        private void FLS_Click(object sender, RoutedEventArgs e)
        {
            // mapData is first set by OnExperimentStarted, so before any experiment starts this
            // click does nothing.
            if (mapData != null)
            {
                StartFLSProcessing(mapData);
            }
        }
    }
}
