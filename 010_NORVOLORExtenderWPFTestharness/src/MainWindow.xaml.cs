/*
 * Holds the main window's logic: it copies acquisition settings from the UI into the shared
 * settings objects on OIHelper, starts, resumes and stops Ed spectrum and electron image
 * acquisitions through OIHelper's controllers, and reacts to their started and finished events.
 * Handlers for controller events pass their UI work to the window's Dispatcher. When a spectrum
 * finishes, the window identifies elements, fills the periodic table and quantifies the result
 * into a data grid. A dictionary keyed by spectrum tracks the acquisitions in flight. The first
 * entry opens a multiple-acquisition session and the last one to finish closes it. Bindable state
 * is published through INotifyPropertyChanged, with the window as its own DataContext.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Microsoft.Win32;

using NORVOLOR.Extender.Acquisition;
using NORVOLOR.Extender.Acquisition.Ed;
using NORVOLOR.Extender.Acquisition.Image;
using NORVOLOR.Extender.Data;
using NORVOLOR.Extender.Data.Ed;
using NORVOLOR.Extender.Data.Image;
using NORVOLOR.Extender.MonitorControl;
using NORVOLOR.Extender.Processing;
using NORVOLOR.Extender.Processing.Ed;
using NORVOLOR.Extender.Processing.Quant;
using NORVOLOR.Extender.Controls;
using ImageViewerVisualSettings = NORVOLOR.Extender.Controls.ImageViewerVisualSettings;
using PeriodicTableVisualSettings = NORVOLOR.Extender.Controls.PeriodicTableVisualSettings;
using SpectrumViewerVisualSettings = NORVOLOR.Extender.Controls.SpectrumViewerVisualSettings;

namespace NORVOLOR.Extender.WPF.Testharness
{
    public partial class MainWindow : INotifyPropertyChanged
    {
        #region Measurement tab members

        /// <summary>
        /// Images returned by StartImageScan_Click, held until OnImageExperimentFinished removes
        /// them again.
        /// </summary>
        private readonly List<IElectronImage> electronImageList = new List<IElectronImage>();
        /// <summary>
        /// Collects one line per GetPixelData_Click. The whole buffer is written back to
        /// tbImageData each time, so the text box shows every point read so far.
        /// </summary>
        private StringBuilder sb = new StringBuilder();
        /// <summary>
        /// Maps atomic numbers 1 to 103 to element names. It is built once in
        /// InitialiseElementDictionary and exposed through ElementDictionary for binding.
        /// </summary>
        private Dictionary<int, string> elementDictionary;
        /// <summary>
        /// Each spectrum currently being acquired, mapped to the AcquisitionItem shown in
        /// AcquisitionQueueListBox. Whether it is empty decides when BeginMultipleAcquisition and
        /// EndMultipleAcquisition are called.
        /// </summary>
        private Dictionary<IEdSpectrum, AcquisitionItem> currentSpectrumAcquisitions;
        /// <summary>
        /// Runs for the window's lifetime at a 100 ms interval and toggles the "acquiring" label.
        /// </summary>
        private DispatcherTimer acquisitionStatusTimer;
        /// <summary>
        /// Has a 1 s interval. It only has a Tick handler and runs between an Ed spectrum
        /// experiment's start and finish.
        /// </summary>
        private DispatcherTimer identifyElementsTimer;
        /// <summary>
        /// Spectra currently overlaid on spectrumViewer. It is kept in step with the viewer's
        /// comparison list by the add and clear handlers.
        /// </summary>
        private ObservableCollection<IEdSpectrum> compareSpectra;
        /// <summary>
        /// Library of spectra loaded from application resources, which the user picks from when
        /// adding a comparison overlay.
        /// </summary>
        private List<IEdSpectrum> comparisonSpectra;
        /// <summary>
        /// Count of DataChanged events for the running spectrum. It is reset when an experiment
        /// starts and only incremented on the UI thread.
        /// </summary>
        private int dataChangedCount;
        /// <summary>
        /// One model per detector from the hardware-enabled map, sorted by display name. It stays
        /// null when there is no hardware connection.
        /// </summary>
        private List<DetectorEnableModel> enabledDetectors;

        /// <summary>
        /// Element symbols produced by the most recent DoAutoID run.
        /// </summary>
        private List<string> identifiedElements;
        private string selectedIdentifiedElement;

        #endregion measurement tab

        #region quanification members

        /// <summary>
        /// Outcome of the last quantification, shown through the Status binding.
        /// </summary>
        private QuantAnalysisStatus status;
        private string statusMessage;

        #endregion quantification members

        #region exclusion processing

        /// <summary>
        /// Atomic number used by the add and remove exclusion buttons.
        /// </summary>
        private int currentExclusionElement;

        /// <summary>
        /// When true, the spectrum viewer shows markers for the periodic table's selected element.
        /// </summary>
        private bool showMarkers;

        #endregion exclusion processing

        #region deconvolution processing

        /// <summary>
        /// Atomic number used by the deconvolution add and remove buttons.
        /// </summary>
        private int currentDeconvolutionElement;

        #endregion deconvolution processing

        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindow"/> class.
        /// </summary>
        public MainWindow()
        {
            // Add exception handling for any bad licenses
            Application.Current.DispatcherUnhandledException += OnCurrentOnDispatcherUnhandledException;

            // Created ahead of InitializeComponent and the DataContext assignment, so that
            // anything reading them during window setup finds a live collection.
            compareSpectra = new ObservableCollection<IEdSpectrum>();
            currentSpectrumAcquisitions = new Dictionary<IEdSpectrum, AcquisitionItem>();

            InitializeComponent();
            // Makes the window its own binding source, so XAML bindings to IdentifiedElements,
            // Status, StatusMessage and similar properties resolve against this instance.
            DataContext = this;

            // Load comparison spectra
            LoadComparisonSpectra();

            // These four subscriptions drive the acquisition lifecycle. Started handlers show the
            // new data, and finished handlers run the post-processing and clear the queues.
            OIHelper.EdSpectrumAcquisitionController.ExperimentStarted += OnEdSpectrumExperimentStarted;
            OIHelper.EdSpectrumAcquisitionController.ExperimentFinished += OnEdSpectrumExperimentFinished;
            OIHelper.ImageAcquisitionController.ExperimentStarted += OnImageExperimentStarted;
            OIHelper.ImageAcquisitionController.ExperimentFinished += OnImageExperimentFinished;

            // Fills the acquisition controls from the hardware capabilities. AcquireSpectrum later
            // reads these controls back.
            InitialSpectrumSettingsContent();

            InitialSpectrumViewer();

            InitialImageSettingsContent();

            // Must run before any experiment starts, because OnEdSpectrumExperimentStarted
            // attaches to and starts identifyElementsTimer.
            InitialTimers();

            // This sets ExcludedListBox.DataContext to the window. The assignment a few lines
            // below runs later and wins, so that list box ends up bound to PeriodicTable.
            InitialProcessingSettingsContent();

            InitialiseElementDictionary();

            // The three element list boxes and the back-colour combo bind to the periodic table
            // control's own properties.
            IncludedListBox.DataContext = PeriodicTable;
            UnsetListBox.DataContext = PeriodicTable;
            ExcludedListBox.DataContext = PeriodicTable;
            TableBackColorCombo.DataContext = PeriodicTable;

            // Adds an entry to the viewer's existing context menu. OnClearCompareSpectra removes
            // every overlay in one step.
            var clearMenuItem = new MenuItem { Header = "Clear Compare Spectra", Visibility = Visibility.Visible };
            clearMenuItem.Click += OnClearCompareSpectra;
            spectrumViewer.ContextMenu.Items.Add(clearMenuItem);
            spectrumViewer.ContextMenu.UpdateLayout();
            // Pre-selects a colour for the first comparison spectrum.
            // OnAddCompareSpectraButtonClick picks a fresh one after each add.
            compareSpectrumColor.SelectedColor = GetRandomColor();
            // Sets up the one-time sorting of the included and excluded list boxes.
            SortListBox();

            // OnPropertyChanged is shared with spectrum objects. For the table, only its
            // "SelectedElement" change matters, and it refreshes the marker shown in the viewer.
            PeriodicTable.PropertyChanged += OnPropertyChanged;
        }

        /// <summary>
        /// Backs cbCompareSpectra, whose DataContext is set to the window in LoadComparisonSpectra.
        /// </summary>
        public IList<IEdSpectrum> ComparisonSpectra
        {
            get
            {
                return comparisonSpectra;
            }
        }
        
        public ObservableCollection<IEdSpectrum> CompareSpectra
        {
            get
            {
                return compareSpectra;
            }
        }

        /// <summary>
        /// Read-only view of the atomic-number-to-name map, used by the element enable list bound
        /// to the window.
        /// </summary>
        public Dictionary<int, string> ElementDictionary
        {
            get
            {
                return elementDictionary;
            }
        }

        /// <summary>
        /// Read live from the controller on every access, with no change notification.
        /// WindowClosing and ResumeAcquisitionButton_Click query it directly.
        /// </summary>
        public bool IsAcquiringSpectrum
        {
            get
            {
                return OIHelper.EdSpectrumAcquisitionController.IsAcquiring;
            }
        }

        /// <summary>
        /// The setter returns early on an unchanged value, so PropertyChanged is only raised for
        /// real changes.
        /// </summary>
        public int CurrentExclusionElement
        {
            get { return currentExclusionElement; }
            set
            {
                if (value == currentExclusionElement)
                {
                    return;
                }

                currentExclusionElement = value;
                RaisePropertyChanged("CurrentExclusionElement");
            }
        }

        /// <summary>
        /// The setter applies the marker to the viewer before notifying, so listeners see the
        /// viewer already updated.
        /// </summary>
        public bool ShowMarkers
        {
            get { return showMarkers; }
            set
            {
                if (value == showMarkers)
                {
                    return;
                }

                showMarkers = value;
                ShowHideMarker();
                RaisePropertyChanged("ShowMarkers");
            }
        }

        /// <summary>
        /// Same early-return pattern as CurrentExclusionElement, used by the deconvolution buttons.
        /// </summary>
        public int CurrentDeconvolutionElement
        {
            get { return currentDeconvolutionElement; }
            set
            {
                if (value == currentDeconvolutionElement)
                {
                    return;
                }

                currentDeconvolutionElement = value;
                RaisePropertyChanged("CurrentDeconvolutionElement");
            }
        }

        /// <summary>
        /// Live view of the monitoring controller's Ed device status values. No notification is
        /// raised when they change.
        /// </summary>
        public IEnumerable<IEdDeviceStatus> DeviceStatus
        {
            get { return OIHelper.MonitoringController.EdStatus.Values; }
        }

        /// <summary>
        /// Exception Handling for NORVOLOR Licensing Dll
        /// </summary>
        private void OnCurrentOnDispatcherUnhandledException(object obj, DispatcherUnhandledExceptionEventArgs args)
        {
            // Only handles exceptions whose InnerException is a LicenseCheckException. Any other
            // exception leaves Handled false and carries on as an unhandled dispatcher exception.
            var exception = args.Exception.InnerException as LicenseCheckException;
            if (exception != null)
            {
                MessageBox.Show(
                    "This application will shutdown, as a valid license is not available." +
                    Environment.NewLine + exception.Message,
                    "Error Message", MessageBoxButton.OK, MessageBoxImage.Error);
                // Marks the exception handled before shutting down, so the dispatcher does not
                // treat it as unhandled.
                args.Handled = true;
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Picks a random named colour by reflecting over the public static properties of Colors
        /// and converting the chosen property name back to a Color.
        /// </summary>
        private static System.Windows.Media.Color GetRandomColor()
        {
            var random = new Random();
            var bytes = new byte[3];
            random.NextBytes(bytes);

            var colorProperties = typeof(System.Windows.Media.Colors).GetProperties();
            return (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(colorProperties[random.Next(colorProperties.Length)].Name);
        }

        /// <summary>
        /// Clears the viewer's overlays and the bound list together, so the list never names a
        /// spectrum the viewer no longer shows.
        /// </summary>
        private void OnClearCompareSpectra(object sender, RoutedEventArgs e)
        {
            spectrumViewer.ClearComparisonSpectra();
            compareSpectra.Clear();
        }

        /// <summary>
        /// Polled every 100 ms. The label stays visible while either the spectrum or the image
        /// controller reports an acquisition in progress.
        /// </summary>
        private void OnAcquisitionStatusTimer_Tick(object sender, EventArgs e)
        {
            if (OIHelper.EdSpectrumAcquisitionController.IsAcquiring
                || OIHelper.ImageAcquisitionController.IsAcquiring)
            {
                lbAcquisitionStatus.Visibility = Visibility.Visible;
            }
            else
            {
                lbAcquisitionStatus.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Runs auto-identification once a second on the partially acquired spectrum, while the
        /// handler is attached.
        /// </summary>
        private void OnIdentifyElementsTimer_Tick(object sender, EventArgs e)
        {
            DoAutoID();
        }

        /// <summary>
        /// This will handle when a new spectrum in the OIHelper class started
        /// </summary>
        private void OnEdSpectrumExperimentStarted(object sender, AcquisitionStartedEventArgs<IEdSpectrum> e)
        {
            // Only the viewer and table updates go through BeginInvoke. The timer and event wiring
            // below run on the thread that raised the event.
            var spec = e.Value;

            //switch to new UI thread
            Dispatcher.BeginInvoke((Action)(() =>
            {
                spectrumViewer.Spectrum = spec;
                // The table is reset and then seeded with the known elements from the auto-ID
                // settings, before any identification result arrives.
                PeriodicTable.ClearAll();
                PeriodicTable.IncludeElements(OIHelper.AutoIdSettings.KnownElements.ToArray());
            }));

            // The Tick handler is attached here and detached in OnEdSpectrumExperimentFinished, so
            // periodic auto-ID only happens during an acquisition.
            identifyElementsTimer.Tick += OnIdentifyElementsTimer_Tick;
            identifyElementsTimer.Start();
            // Routes RealTimeSeconds and LiveTimeSeconds changes to the two timing text boxes.
            spec.PropertyChanged += OnPropertyChanged;
            // Reset before subscribing to DataChanged, so the label counts from 1 for this
            // spectrum.
            dataChangedCount = 0;
            spec.DataChanged += OnEdSpectrumDataChanged;
        }

        /// <summary>
        /// Only the first image in the returned array is displayed in the viewer.
        /// </summary>
        private void OnImageExperimentStarted(object sender, AcquisitionStartedEventArgs<IElectronImage[]> e)
        {
            //switch to new UI thread
            Dispatcher.BeginInvoke((Action)(() =>
            {
                imageViewer.DisplayImage = e.Value[0];
            }));
        }

        /// <summary>
        /// This will handle when the experiment has finished
        /// </summary>
        private void OnEdSpectrumExperimentFinished(object sender, AcquisitionFinishedEventArgs<IEdSpectrum> e)
        {
            // Unsubscribing first stops further live updates from this spectrum before the final
            // processing is queued.
            e.Value.PropertyChanged -= OnPropertyChanged;
            e.Value.DataChanged -= OnEdSpectrumDataChanged;
            identifyElementsTimer.Tick -= OnIdentifyElementsTimer_Tick;
            identifyElementsTimer.Stop();
            //switch to new UI thread
            Dispatcher.BeginInvoke((Action)(() =>
            {
                // Runs on the UI thread in this order: identify elements and relabel peaks,
                // include the spectrum's identified elements in the table, then quantify.
                DoAutoID();
                UpdatePeriodicTable();
                DoQuant();
                
                // Only spectra added in AcquireSpectrum are tracked, so a finished spectrum that
                // was never queued is skipped.
                if (currentSpectrumAcquisitions.ContainsKey(e.Value))
                {
                    AcquisitionQueueListBox.Items.Remove(currentSpectrumAcquisitions[e.Value]);
                    currentSpectrumAcquisitions.Remove(e.Value);
                }

                // When the last tracked acquisition has finished, this closes the session that
                // AcquireSpectrum opened with BeginMultipleAcquisition.
                if (!currentSpectrumAcquisitions.Any())
                {
                    OIHelper.EdSpectrumAcquisitionController.EndMultipleAcquisition();
                }
            }));
        }

        private void OnImageExperimentFinished(object sender, AcquisitionFinishedEventArgs<IElectronImage[]> e)
        {
            Dispatcher.BeginInvoke((Action)(() =>
            {
                // The queue list box holds label strings, so removal matches by text. If two
                // images share a label because they started in the same second, the first matching
                // entry is removed.
                e.Value.ToList().ForEach(i =>
                {
                    electronImageList.Remove(i);
                    ImageAcquisitionQueueListBox.Items.Remove(i.Label);
                });
            }));
        }

        /// <summary>
        /// Writes the table's selected element to the viewer when markers are on, and 0 in place of
        /// an element when they are off.
        /// </summary>
        public void ShowHideMarker()
        {
            if (ShowMarkers)
            {
                spectrumViewer.MarkersElement = PeriodicTable.SelectedElement;
            }
            else
            {
                spectrumViewer.MarkersElement = 0;
            }
        }

        /// <summary>
        /// Shared by spectrum objects and the periodic table. spectrum is only dereferenced in the
        /// timing branches, which only a spectrum's properties reach.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var spectrum = sender as IEdSpectrum;

            if (e.PropertyName == "RealTimeSeconds")
            {
                // Invoke blocks the raising thread until the text is written. Values are rounded
                // to 3 decimals in invariant culture, so 12.34567 shows as "12.346".
                Dispatcher.Invoke(new Action(() => textRealTimeSeconds.Text = Math.Round(spectrum.RealTimeSeconds, 3).ToString(CultureInfo.InvariantCulture)));
            }
            else if (e.PropertyName == "LiveTimeSeconds")
            {
                Dispatcher.Invoke(new Action(() => textLiveTimeSeconds.Text = Math.Round(spectrum.LiveTimeSeconds, 3).ToString(CultureInfo.InvariantCulture)));
            }
            else if (e.PropertyName == "SelectedElement")
            {
                ShowHideMarker();
            }
        }

        /// <summary>
        /// Mirrors the table's included elements onto the spectrum's identified elements. Nothing
        /// happens while the viewer has no spectrum.
        /// </summary>
        private void IncludedElements_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var spectrum = spectrumViewer.Spectrum;
            if (spectrum != null)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        // Add and Remove are the only actions translated into element changes. Any
                        // other action still falls through to the label refresh.
                        foreach (int number in e.NewItems.Cast<int>())
                        {
                            spectrum.SetIdentifiedElement(number, true);
                        }
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        foreach (int number in e.OldItems.Cast<int>())
                        {
                            spectrum.SetIdentifiedElement(number, false);
                        }
                        break;
                }

                UpdateSpectrumPeakLabels();
            }
        }

        /// <summary>
        /// Relabels the viewer's spectrum peaks in the Discovered format. ArgumentNullException and
        /// InvalidOperationException are swallowed, so a failed refresh never interrupts the
        /// caller.
        /// </summary>
        private void UpdateSpectrumPeakLabels()
        {
            try
            {
                OIHelper.EdSpectrumProcessing.UpdatePeakLabels(spectrumViewer.Spectrum, null, PeakLabelFormat.Discovered);
            }
            catch (ArgumentNullException)
            {
            }
            catch (InvalidOperationException)
            {
            }
        }

        private void SortListBox()
        {
            // A SortDescription with an empty property name sorts the items by their own value.
            // Calling this method a second time would add a duplicate description.
            IncludedListBox.Items.SortDescriptions.Add(new SortDescription(string.Empty, ListSortDirection.Ascending));
            ExcludedListBox.Items.SortDescriptions.Add(new SortDescription(string.Empty, ListSortDirection.Ascending));
        }

        /// <summary>
        /// This will initialise the acquisition tab's settings UI
        /// </summary>
        private void InitialSpectrumSettingsContent()
        {
            // Without a hardware connection none of the acquisition controls are filled and
            // enabledDetectors stays null.
            if (OIHelper.EdSpectrumSettings.EdCapabilities.HasHardwareConnection)
            {
                tbSpectrumLabel.Text = "Spectrum 1";
                cbAcquisitionMode.Items.Add(EdAcquireMode.RealTime);
                cbAcquisitionMode.Items.Add(EdAcquireMode.LiveTime);
                cbAcquisitionMode.SelectedIndex = 0;

                // AcquireSpectrum parses this value as milliseconds, so the default is 10 seconds
                // before clamping to the hardware limits.
                tbAcquisitionTime.Text = "10000";

                cbProcessTime.ItemsSource = OIHelper.EdSpectrumSettings.EdCapabilities.AllowedProcessTimes;
                // The default selections are fixed positions in the capability lists: the fourth
                // process time, and the second energy range and channel count.
                cbProcessTime.SelectedIndex = 3;

                cbEnergyRange.ItemsSource = OIHelper.EdSpectrumSettings.EdCapabilities.AllowedEnergyRanges;
                cbEnergyRange.SelectedIndex = 1;

                cbNumOfChannels.ItemsSource =
                    OIHelper.EdSpectrumSettings.EdCapabilities.AllowedNumberOfChannels;
                cbNumOfChannels.SelectedIndex = 1;

                enabledDetectors = new List<DetectorEnableModel>();

                foreach (KeyValuePair<EdHardwareId, bool> p in OIHelper.EdSpectrumSettings.EdSettings.IsHardwareEnabled)
                {
                    enabledDetectors.Add(new DetectorEnableModel(p.Key, p.Value));
                }

                // cbPrimaryDetector is filled from this same sorted list. AcquireSpectrum relies
                // on that, using its SelectedIndex directly as an index into EnabledDetectors.
                enabledDetectors = enabledDetectors.OrderBy(x => x.DisplayName).ToList();

                // DetectorListBox binds to EnabledDetectors on the window. Each checkbox edits a
                // DetectorEnableModel, which AcquireSpectrum later copies into the settings.
                DetectorListBox.DataContext = this;

                cbPrimaryDetector.ItemsSource = enabledDetectors.Select(x => x.DisplayName).ToList();
                cbPrimaryDetector.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Read-only view of the detector models. It is null when there is no hardware connection.
        /// </summary>
        public IReadOnlyList<DetectorEnableModel> EnabledDetectors
        {
            get
            {
                return enabledDetectors;
            }
        }

        private void InitialSpectrumViewer()
        {
            // The X range is set explicitly from the energy range in AcquireSpectrum, while Y
            // follows the data.
            spectrumViewer.IsXAxisAutoScaleEnabled = false;
            spectrumViewer.IsYAxisAutoScaleEnabled = true;
        }

        private void InitialImageSettingsContent()
        {
            var imageSettings = OIHelper.ImageSettings;
            if (imageSettings.ImageCapabilities.HasHardwareConnection)
            {
                // Scan sizes come from the scan capability's minimum and maximum pixel sizes.
                cbImageScanSize.ItemsSource =
                    OIHelper.GetScanSizes(imageSettings.ScanCapabilities.MinimumPixelSize, imageSettings.ScanCapabilities.MaximumPixelSize);
                // Defaults to the fifth size, or to the last one when there are five or fewer. For
                // example, 3 sizes select index 2 and 7 sizes select index 4, while an empty list
                // gives -1.
                cbImageScanSize.SelectedIndex = cbImageScanSize.Items.Count > 4 ? 4 : cbImageScanSize.Items.Count - 1;
                cbInputSignal.ItemsSource = imageSettings.ImageCapabilities.AllowedImageSources.Select(x => x.InputSourceType);
                cbInputSignal.SelectedIndex = 0;
                tbNumberOfFrames.Text = "1";
                // Dwell time in microseconds. StartImageScan_Click clamps it to the capability
                // range.
                tbDwellTime.Text = "40";
            }
        }

        private void InitialProcessingSettingsContent()
        {
            // This DataContext is replaced by PeriodicTable in the constructor right after this
            // method returns.
            ExcludedListBox.DataContext = this;

            // Add collection changed event handler
            PeriodicTable.IncludedElements.CollectionChanged += IncludedElements_CollectionChanged;

            AllElementsRadioButton.IsChecked = true;
            CombinedElementTextBox.IsEnabled = false;
            // Default value for the combined element field used by the element-by-difference
            // option.
            CombinedElementTextBox.Text = 8.ToString(CultureInfo.InvariantCulture);
            NumberOfIonsTextBox.IsEnabled = false;
            NumberOfIonsTextBox.Text = "3.0";
            IsCoatedCheckBox.IsChecked = OIHelper.SEMQuantSettings.SampleCoating.IsCoated;
            CoatingElementTextBox.IsEnabled = OIHelper.SEMQuantSettings.SampleCoating.IsCoated;
            CoatingElementTextBox.Text =
                OIHelper.SEMQuantSettings.SampleCoating.CoatingElement.ToString(CultureInfo.InvariantCulture);
            DensityTextBox.IsEnabled = OIHelper.SEMQuantSettings.SampleCoating.IsCoated;
            DensityTextBox.Text =
                OIHelper.SEMQuantSettings.SampleCoating.Density.ToString(CultureInfo.InvariantCulture);
            ThicknessTextBox.IsEnabled = OIHelper.SEMQuantSettings.SampleCoating.IsCoated;
            ThicknessTextBox.Text =
                OIHelper.SEMQuantSettings.SampleCoating.Thickness.ToString(CultureInfo.InvariantCulture);
            // Lists the current deconvolution elements one per line. The add, remove and clear
            // handlers rebuild the same text later.
            foreach (var deconvolutionElements in OIHelper.SEMQuantSettings.DeconvolutionElements)
            {
                DeconvolutionElementListTextBox.Text += deconvolutionElements.ToString(CultureInfo.InvariantCulture) +
                                                        Environment.NewLine;
            }
            // Thresholding starts off, so the sigma field is disabled until
            // ThresholdingCheckBox_Click enables it.
            ThresholdingCheckBox.IsChecked = false;
            SigmaLevelTextBox.IsEnabled = false;
            SigmaLevelTextBox.Text = "3.0";
        }

        private void InitialiseElementDictionary()
        {
            elementDictionary = new Dictionary<int, string>();

            // Covers atomic numbers 1 through 103 inclusive, giving 103 entries keyed by atomic
            // number.
            for (int i = 1; i <= 103; i++)
            {
                elementDictionary.Add(i, PeriodicTable.LookupElementInfo(i).ElementName);
            }

            // The element enable list binds to ElementDictionary on the window.
            EnableElementsList.DataContext = this;
        }

        private void InitialTimers()
        {
            acquisitionStatusTimer = new DispatcherTimer();
            acquisitionStatusTimer.Tick += OnAcquisitionStatusTimer_Tick;
            acquisitionStatusTimer.Interval = TimeSpan.FromMilliseconds(100);
            // The status timer starts immediately. The identify timer below is only configured and
            // is started per experiment.
            acquisitionStatusTimer.Start();

            identifyElementsTimer = new DispatcherTimer();
            identifyElementsTimer.Interval = TimeSpan.FromMilliseconds(1000);
        }

        private void UpdatePeriodicTable()
        {
            // IncludeElements adds to the current inclusion and does not clear it. It expects the
            // viewer to hold a spectrum.
            PeriodicTable.IncludeElements(spectrumViewer.Spectrum.IdentifiedElements.ToArray());
        }

        private void AppExit(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        /// <summary>
        /// The tool and settings windows below open modeless with the main window as Owner, so WPF
        /// closes and minimizes them together with it.
        /// </summary>
        private void DetectorControl_Click(object sender, RoutedEventArgs e)
        {
            var detectorControlPanel = new DetectorControlPanel(OIHelper.EDDetectorControl)
            {
                Owner = this
            };

            detectorControlPanel.Show();
        }

        private void MicroscopeControl_Click(object sender, RoutedEventArgs e)
        {
            var microscopeControlPanel = new MicroscopeControlPanel
            {
                Owner = this
            };
            microscopeControlPanel.Show();
        }

        private void Calibrate_Click(object sender, RoutedEventArgs e)
        {
            Calibrate calibration = new Calibrate
            {
                Owner = this
            };
            calibration.Show();
        }

        private void AutoIdSetting_Click(object sender, RoutedEventArgs e)
        {
            var settingWindow = new AutoIdSettings
            {
                Owner = this
            };
            settingWindow.Show();
        }

        private void PeriodicTableSettings_Click(object sender, RoutedEventArgs e)
        {
            // Settings windows are also hidden from the taskbar, so they show only as children of
            // the main window.
            var settingWindow = new PeriodicTableVisualSettings
            {
                Owner = this,
                ShowInTaskbar = false,
            };
            settingWindow.Show();
        }

        private void SpectrumViewerSettings_Click(object sender, RoutedEventArgs e)
        {
            var settingWindow = new SpectrumViewerVisualSettings
            {
                Owner = this,
                ShowInTaskbar = false,
            };
            settingWindow.Show();
        }

        private void ImageViewerSettings_Click(object sender, RoutedEventArgs e)
        {
            var settingWindow = new ImageViewerVisualSettings
            {
                Owner = this,
                ShowInTaskbar = false,
            };
            settingWindow.Show();
        }

        private void ElementComboSettings_Click(object sender, RoutedEventArgs e)
        {
            var settingWindow = new ElementComboVisualSettings
            {
                Owner = this,
                ShowInTaskbar = false,
            };
            settingWindow.Show();
        }

        private void BCDialogSettings_Click(object sender, RoutedEventArgs e)
        {
            var settingWindow = new BCDialogVisualSettings
            {
                Owner = this,
                ShowInTaskbar = false,
            };
            settingWindow.Show();
        }

        private void DetailsDialogVisualStyles_Click(object sender, RoutedEventArgs e)
        {
            var settingWindow = new DetailDialogVisualSettings
            {
                Owner = this,
                ShowInTaskbar = false,
            };
            settingWindow.Show();
        }

        private void ExportSpectrumAs_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The viewer's current pixel size is cast to short for the bitmap call. The bitmap
                // is rendered before the dialog opens, whether or not the user saves.
                var width = (short)spectrumViewer.ActualWidth;
                var height = (short)spectrumViewer.ActualHeight;

                var map = OIHelper.EdSpectrumProcessing.CreateBitmap(spectrumViewer.Spectrum, width, height);

                var saveFileDialog1 = new SaveFileDialog
                {
                    Filter =
                        "Bitmap (*.bmp)|*.bmp|PNG (*.png)|*.png|TIFF (*.tif)|*.tif|JPEG (*.jpg)|*.jpg",
                    Title = "Export Spectrum As..."
                };

                var result = saveFileDialog1.ShowDialog();

                if ((result == true))
                {
                    // FilterIndex is 1-based and follows the order of the Filter string: BMP, PNG,
                    // TIFF, JPEG. Any other index falls back to BMP.
                    switch (saveFileDialog1.FilterIndex)
                    {
                        case 1:
                            map.Save(saveFileDialog1.FileName, System.Drawing.Imaging.ImageFormat.Bmp);
                            break;
                        case 2:
                            map.Save(saveFileDialog1.FileName, System.Drawing.Imaging.ImageFormat.Png);
                            break;
                        case 3:
                            map.Save(saveFileDialog1.FileName, System.Drawing.Imaging.ImageFormat.Tiff);
                            break;
                        case 4:
                            map.Save(saveFileDialog1.FileName, System.Drawing.Imaging.ImageFormat.Jpeg);
                            break;
                        default:
                            map.Save(saveFileDialog1.FileName, System.Drawing.Imaging.ImageFormat.Bmp);
                            break;
                    }
                }
            }
            catch (ArgumentException)
            {
            }
        }

        private void LoadSpectrumData_Click(object sender, RoutedEventArgs e)
        {
            // The filter order matters: FilterIndex 1 loads .esd bytes, and 2 passes the .iex path
            // to a separate loader.
            var openFileDialog1 = new OpenFileDialog { Title = "Select a file", Filter = "Esd(*.esd)|*.esd|Iex(*.iex)|*.iex", FilterIndex = 1 };
            var result = openFileDialog1.ShowDialog();

            if ((result == true))
            {
                if (!File.Exists(openFileDialog1.FileName))
                {
                    throw new InvalidOperationException("File does not exists!");
                }
                
                // Comparison overlays are removed before a different spectrum replaces the current
                // one.
                spectrumViewer.ClearComparisonSpectra();

                switch (openFileDialog1.FilterIndex)
                {
                    case 1: // load .esd
                        spectrumViewer.Spectrum = DataFactory.LoadEdSpectrum(OIHelper.FileToByteArray(openFileDialog1.FileName));
                        break;
                    case 2: // load .iEX
                        spectrumViewer.Spectrum = DataFactory.LoadEdSpectrumFromIex(openFileDialog1.FileName);
                        break;
                }
                
                // The table is rebuilt from the loaded spectrum's identified elements. Through
                // IncludedElements_CollectionChanged, this also relabels its peaks.
                PeriodicTable.ClearAll();
                PeriodicTable.IncludeElements(spectrumViewer.Spectrum.IdentifiedElements.ToArray());
            }
        }

        private void SaveSpectrumData_Click(object sender, RoutedEventArgs e)
        {
            IEdSpectrum spectrum = spectrumViewer.Spectrum;
            if (spectrum != null)
            {
                try
                {
                    var saveFileDialog1 = new SaveFileDialog { Title = "Save spectrum as", Filter = "Esd(*.esd)|*.esd" };
                    var result = saveFileDialog1.ShowDialog();

                    if ((result == true))
                    {
                        // The spectrum serializes itself to bytes, which OIHelper writes to the
                        // chosen path.
                        byte[] spectrumData = spectrum.Save();

                        OIHelper.ByteArrayToFile(saveFileDialog1.FileName, spectrumData);
                    }
                }
                catch (ArgumentException)
                {
                }
            }
        }

        private void LoadImageData_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Loaded images go straight to the viewer. A SerializationException from
                // unreadable file content is swallowed.
                var openFileDialog1 = new OpenFileDialog { Title = "Select a file", Filter = "Img(*.img)|*.img", FilterIndex = 1 };
                var result = openFileDialog1.ShowDialog();

                if ((result == true))
                {
                    if (!File.Exists(openFileDialog1.FileName))
                    {
                        throw new InvalidOperationException("File does not exists!");
                    }
                    imageViewer.DisplayImage = DataFactory.LoadElectronImage(OIHelper.FileToByteArray(openFileDialog1.FileName));
                }
            }
            catch (SerializationException)
            {
            }
        }

        private void SaveImageData_Click(object sender, RoutedEventArgs e)
        {
            var filterString = "Img(*.img)|*.img";
            var title = "Save image as";

            if (imageViewer.DisplayImage != null)
            {
                try
                {
                    var image = imageViewer.DisplayImage;
                    var saveFileDialog1 = new SaveFileDialog { Filter = filterString, Title = title, FilterIndex = 1 };
                    var result = saveFileDialog1.ShowDialog();

                    if ((result == true))
                    {
                        // Same pattern as spectrum saving: the image serializes to bytes and
                        // OIHelper writes them.
                        var save = image.Save();
                        OIHelper.ByteArrayToFile(saveFileDialog1.FileName, save);
                    }
                }
                catch (ArgumentException)
                {
                }
            }
        }

        private void ChordListAcquire_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens a modal dialog. A LicenseCheckException raised while creating or showing
                // it becomes a message instead of reaching the dispatcher handler.
                var edChordListAcquisition = new EdChordListAcquisition
                {
                    Owner = this,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                edChordListAcquisition.ShowDialog();
            }
            catch (LicenseCheckException)
            {
                MessageBox.Show("Not supported by the license");
            }
        }

        private void StartAcquisition(object sender, RoutedEventArgs e)
        {
            // A fresh acquisition drops comparison overlays. Resume keeps them.
            spectrumViewer.ClearComparisonSpectra();
            AcquireSpectrum(false);
        }

        private void ResumeAcquisitionButton_Click(object sender, RoutedEventArgs e)
        {
            // Resume is only attempted when there is a spectrum to continue and no spectrum
            // acquisition is running.
            if (spectrumViewer.Spectrum != null && !IsAcquiringSpectrum)
            {
                AcquireSpectrum(true);
            }
        }

        private void OnAddCompareSpectraButtonClick(object sender, RoutedEventArgs e)
        {
            // The overlay uses the colour already shown in the picker, and then a new random
            // colour is picked for the next add.
            var spectrum = cbCompareSpectra.SelectedItem as IEdSpectrum;

            if (spectrum != null)
            {
                spectrumViewer.AddComparisonSpectrum(spectrum, compareSpectrumColor.SelectedColor);
                compareSpectra.Add(spectrum);
                compareSpectrumColor.SelectedColor = GetRandomColor();
            }
        }

        /// <summary>
        /// Copies every acquisition control into the shared EdSpectrumSettings, then starts or
        /// resumes an acquisition if the hardware is ready, and queues the resulting spectrum for
        /// tracking.
        /// </summary>
        private void AcquireSpectrum(bool isResume)
        {
            IEdSpectrum spectrum = null;
            var settings = OIHelper.EdSpectrumSettings;
            var controller = OIHelper.EdSpectrumAcquisitionController;

            settings.EdSettings.AcquisitionMode = (EdAcquireMode)cbAcquisitionMode.SelectedItem;
            // The text is parsed as milliseconds in the current culture. The clamps below write
            // the corrected value back so the text box shows what is actually used.
            settings.EdSettings.AcquisitionTime = TimeSpan.FromMilliseconds(
                int.Parse(tbAcquisitionTime.Text, CultureInfo.CurrentCulture));

            // For example, a typed value above MaximumAcquisitionTime is replaced by the maximum,
            // and the text box then shows the maximum's TotalMilliseconds.
            if (settings.EdSettings.AcquisitionTime > settings.EdCapabilities.MaximumAcquisitionTime)
            {
                settings.EdSettings.AcquisitionTime = settings.EdCapabilities.MaximumAcquisitionTime;
                tbAcquisitionTime.Text = settings.EdSettings.AcquisitionTime.TotalMilliseconds.ToString(CultureInfo.CurrentCulture);
            }

            if (settings.EdSettings.AcquisitionTime < settings.EdCapabilities.MinimumAcquisitionTime)
            {
                settings.EdSettings.AcquisitionTime = settings.EdCapabilities.MinimumAcquisitionTime;
                tbAcquisitionTime.Text = settings.EdSettings.AcquisitionTime.TotalMilliseconds.ToString(CultureInfo.CurrentCulture);
            }
            
            settings.EdSettings.ProcessTime = (int)cbProcessTime.SelectedValue;
            settings.EdSettings.EnergyRange = (int)cbEnergyRange.SelectedValue;
            settings.EdSettings.NumberOfChannels = (int)cbNumOfChannels.SelectedValue;

            // Copies each detector checkbox state into the settings before the primary detector is
            // applied.
            foreach (DetectorEnableModel x in EnabledDetectors)
            {
                settings.EdSettings.EnableDevice(x.EdHardwareId, x.IsDetectorEnabled);
            }

            int pimIndex = cbPrimaryDetector.SelectedIndex;
            // The primary detector is always enabled, both in the settings and in its model,
            // overriding its checkbox. The index check skips the step when nothing is selected.
            if (pimIndex >= 0 && pimIndex < EnabledDetectors.Count)
            {
                DetectorEnableModel x = EnabledDetectors[pimIndex];
                settings.EdSettings.PrimaryHardwareId = x.EdHardwareId;
                settings.EdSettings.EnableDevice(x.EdHardwareId, true);
                x.IsDetectorEnabled = true;
            }

            settings.ScanSettings.AcquisitionRegion.CreateMicroscopeRegion();
            
            // The viewer's X range follows the chosen energy range even when the hardware turns
            // out not to be ready.
            spectrumViewer.MaximumEnergy = settings.EdSettings.EnergyRange;

            if (controller.IsEdHardwareReady(OIHelper.EdSpectrumSettings))
            {
                // The first tracked acquisition opens the multiple-acquisition session, and
                // OnEdSpectrumExperimentFinished closes it when the dictionary empties.
                if (!currentSpectrumAcquisitions.Any())
                {
                    controller.BeginMultipleAcquisition();
                }

                if (!isResume)
                {
                    try
                    {
                        spectrum = controller.StartAcquisition(settings);
                        // Labels take the form "Spectrum 1 (14:03:27)", with the start time
                        // appended to the label text box.
                        spectrum.Label = string.Format(CultureInfo.CurrentCulture, "{0} ({1:HH:mm:ss})", tbSpectrumLabel.Text, DateTime.Now);
                    }
                    catch (InvalidSettingsException ex)
                    {
                        // After either caught exception, spectrum stays null, so nothing is added
                        // to the queue.
                        MessageBox.Show(ex.Message);
                    }
                    catch (AcquisitionStartException ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                }
                else
                {
                    // Resume continues the spectrum already in the viewer rather than creating a
                    // new one.
                    controller.ResumeAcquisition(settings, spectrumViewer.Spectrum);
                    spectrum = spectrumViewer.Spectrum;
                }

                if (spectrum != null)
                {
                    // Dictionary.Add throws ArgumentException if this spectrum is already tracked.
                    // The queued item records the mode and time in milliseconds used for this run.
                    currentSpectrumAcquisitions.Add(spectrum, new AcquisitionItem(spectrum, 
                        OIHelper.EdSpectrumSettings.EdSettings.AcquisitionMode,
                        OIHelper.EdSpectrumSettings.EdSettings.AcquisitionTime.TotalMilliseconds));
                    AcquisitionQueueListBox.Items.Add(currentSpectrumAcquisitions[spectrum]);
                }
            }
        }

        private void OnEdSpectrumDataChanged(object sender, EventArgs e)
        {
            // The increment runs on the UI thread, so the counter and the label are updated
            // together, for example "Data Changed: (5)".
            Dispatcher.BeginInvoke((Action)(() =>
            {
                dataChangedCount++;
                lbDataChanged.Content =
                    string.Format(CultureInfo.InvariantCulture, "Data Changed: ({0})",
                        dataChangedCount);
            }));
        }

        private void StopAcquisition(object sender, RoutedEventArgs e)
        {
            // Only asks the controller to stop when it reports an acquisition in progress.
            if (OIHelper.EdSpectrumAcquisitionController.IsAcquiring)
            {
                OIHelper.EdSpectrumAcquisitionController.StopAcquisition();
            }
        }

        private void StartImageScan_Click(object sender, EventArgs e)
        {
            IImageSettings imageSettingsElem = OIHelper.ImageSettings.ImageSettings;
            IImageCapabilities imageCapabilityElem = OIHelper.ImageSettings.ImageCapabilities;
            IImageScanSettings imageScanSettingsElem = OIHelper.ImageSettings.ScanSettings;
            IImageAcquisitionController imageAcquisitionControllerElem = OIHelper.ImageAcquisitionController;

            //Clear Image Data
            tbImageData.Text = string.Empty;

            // The dwell text is parsed in invariant culture and clamped. Unlike the spectrum time,
            // the clamped value is not written back to the text box.
            int currentElectronImageDwellMicroseconds = int.Parse(tbDwellTime.Text, CultureInfo.InvariantCulture);
            if (currentElectronImageDwellMicroseconds > imageCapabilityElem.MaximumImageDwellMicroseconds)
            {
                imageSettingsElem.DwellTimeMicroSeconds =
                    imageCapabilityElem.MaximumImageDwellMicroseconds;
            }
            else if (currentElectronImageDwellMicroseconds < imageCapabilityElem.MinimumImageDwellMicroseconds)
            {
                imageSettingsElem.DwellTimeMicroSeconds =
                    imageCapabilityElem.MinimumImageDwellMicroseconds;
            }
            else
            {
                imageSettingsElem.DwellTimeMicroSeconds = currentElectronImageDwellMicroseconds;
            }

            // ToList takes a copy before disabling every source, and then only the selected source
            // is enabled. This leaves exactly one input source active.
            imageSettingsElem.InputSources.ToList().ForEach(i => imageSettingsElem.EnableInputSource(i.Key, false));
            imageSettingsElem.EnableInputSource((ImageInputSources)cbInputSignal.SelectedItem, true);
            imageScanSettingsElem.FrameCount = int.Parse(tbNumberOfFrames.Text, CultureInfo.InvariantCulture);
            // The scan size text is parsed and its reciprocal is passed on. For example, "512"
            // gives about 0.00195.
            var fieldWidth = 1d / double.Parse(cbImageScanSize.Text, CultureInfo.InvariantCulture);
            imageScanSettingsElem.AcquisitionRegion.CreateFullFieldRegion(fieldWidth);

            // Each returned image is labelled "ElectronImage (HH:mm:ss)", kept in
            // electronImageList and listed by label until its experiment finishes.
            imageAcquisitionControllerElem.StartAcquisition(OIHelper.ImageSettings).ToList().ForEach(i =>
            {
                i.Label = string.Format(CultureInfo.CurrentCulture, "{0} ({1:HH:mm:ss})", "ElectronImage",
                    DateTime.Now);
                electronImageList.Add(i);
                ImageAcquisitionQueueListBox.Items.Add(i.Label);
            });
        }

        private void StopImageScan_Click(object sender, EventArgs e)
        {
            if (OIHelper.ImageAcquisitionController.IsAcquiring)
            {
                OIHelper.ImageAcquisitionController.StopAcquisition();
            }
        }

        private void AutoIdButton_Click(object sender, RoutedEventArgs e)
        {
            DoAutoID();
        }

        /// <summary>
        /// Identifies elements in the viewer's spectrum and publishes their symbols. Without a
        /// spectrum it publishes an empty list and a null selection.
        /// </summary>
        private void DoAutoID()
        {
            var identified = new List<string>();
            var spec = spectrumViewer.Spectrum;

            if (spec != null)
            {
                IReadOnlyCollection<int> symbols = OIHelper.EdSpectrumProcessing
                                    .IdentifyElements(spec, OIHelper.AutoIdSettings);

                // Atomic numbers from identification are turned into element symbols, in the order
                // the processing call returned them.
                identified = symbols.Select(i => ElementProperties.GetElementSymbol(i)).ToList();

                UpdateSpectrumPeakLabels();
            }

            IdentifiedElements = identified;
            // Selects the first identified symbol, which CalculatePeakParameterButton_Click later
            // uses.
            SelectedIdentifiedElement = identified.FirstOrDefault();
        }
        
        /// <summary>
        /// The setter stores a copy of the given sequence and always raises PropertyChanged, even
        /// when the content is unchanged.
        /// </summary>
        public IReadOnlyList<string> IdentifiedElements
        {
            get
            {
                return identifiedElements;
            }
            set
            {
                identifiedElements = value.ToList();
                RaisePropertyChanged("IdentifiedElements");
            }
        }

        /// <summary>
        /// Symbol used to look up the atomic number for peak parameter calculation. It is null when
        /// nothing was identified.
        /// </summary>
        public string SelectedIdentifiedElement
        {
            get
            {
                return selectedIdentifiedElement;
            }
            set
            {
                selectedIdentifiedElement = value;
                RaisePropertyChanged("SelectedIdentifiedElement");
            }
        }

        private void AddElementButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Marks the current element as excluded in the table. A FormatException is
                // reported to the user.
                PeriodicTable.ExcludeElements(CurrentExclusionElement);
            }
            catch (FormatException excpt)
            {
                MessageBox.Show("Please enter valid element!" + excpt.Message);
            }
        }

        private void RemoveElementButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Removes any include or exclude state for the current element in the table.
                PeriodicTable.Clear(CurrentExclusionElement);
            }
            catch (FormatException excpt)
            {
                MessageBox.Show("Please enter valid element!" + excpt.Message);
            }
        }

        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            PeriodicTable.ClearAll();
        }

        private void QuantButton_Click(object sender, RoutedEventArgs e)
        {
            DoQuant();
        }

        /// <summary>
        /// Copies the quantification controls into SEMQuantSettings, quantifies the viewer's
        /// spectrum, and fills the results grid with one row per quant line plus a total row.
        /// </summary>
        private void DoQuant()
        {
            // Only the two combined-element options read extra fields. With None, the combined
            // element and ion settings are left as they are.
            switch (OIHelper.SEMQuantSettings.ProcessingOption)
            {
                case ProcessingOption.ElementByDifference:
                    OIHelper.SEMQuantSettings.CombinedElement = int.Parse(CombinedElementTextBox.Text,
                        CultureInfo.InvariantCulture);
                    break;
                case ProcessingOption.ElementByStoichiometry:
                    OIHelper.SEMQuantSettings.CombinedElement = 8; // Oxygen
                    OIHelper.SEMQuantSettings.TypeOfIon = IonType.AsOxide;
                    OIHelper.SEMQuantSettings.NumberOfIons =
                        double.Parse(NumberOfIonsTextBox.Text, CultureInfo.InvariantCulture);
                    break;
                case ProcessingOption.None:
                    break;
            }

            // An unchecked coating also disables the coating text boxes. A checked coating parses
            // all three fields in invariant culture.
            if (IsCoatedCheckBox.IsChecked == true)
            {
                OIHelper.SEMQuantSettings.SampleCoating.IsCoated = true;
                OIHelper.SEMQuantSettings.SampleCoating.Thickness =
                    double.Parse(ThicknessTextBox.Text, CultureInfo.InvariantCulture);
                OIHelper.SEMQuantSettings.SampleCoating.Density =
                    double.Parse(DensityTextBox.Text, CultureInfo.InvariantCulture);
                OIHelper.SEMQuantSettings.SampleCoating.CoatingElement =
                    int.Parse(CoatingElementTextBox.Text, CultureInfo.InvariantCulture);
            }
            else
            {
                OIHelper.SEMQuantSettings.SampleCoating.IsCoated = false;
                ThicknessTextBox.IsEnabled = false;
                DensityTextBox.IsEnabled = false;
            }

            if (ThresholdingCheckBox.IsChecked == true)
            {
                OIHelper.SEMQuantSettings.Thresholding = true;
                OIHelper.SEMQuantSettings.SigmaLevel =
                    double.Parse(SigmaLevelTextBox.Text, CultureInfo.InvariantCulture);
            }
            else
            {
                OIHelper.SEMQuantSettings.Thresholding = false;
                SigmaLevelTextBox.IsEnabled = false;
            }

            OIHelper.SEMQuantSettings.Normalised = NormalisedCheckBox.IsChecked.Value;

            // The grid is emptied before quantifying, so a failed run leaves it empty.
            QuantResultDataGrid.Items.Clear();

            try
            {
                ISEMQuantStatus semAnalysis = OIHelper.EdSpectrumProcessing.SEMQuantifySpectrum(spectrumViewer.Spectrum, OIHelper.SEMQuantSettings);

                Status = semAnalysis.Status;
                StatusMessage = semAnalysis.StatusMessage;

                // Rounding and display results
                double totalW = 0.0;
                double totalA = 0.0;

                // Rows are added only for quant lines, but the totals sum every result. For
                // example, quant lines of 60.0 and 39.5 wt% plus a non-quant 0.5 show a total of
                // 100.0 above rows summing to 99.5.
                foreach (ISEMQuantResult result in semAnalysis.Results)
                {
                    if (result.IsQuantLine)
                    {
                        var row = new DataGridRow();
                        row.Item = new
                        {
                            ElementSymbol = ElementProperties.GetElementSymbol(result.AtomicNumber),
                            Code = result.LineType,
                            Weight = Math.Round(result.WeightPercent, 2),
                            SigmaW = Math.Round(result.WeightPercentSigma, 6),
                            Atomic = Math.Round(result.AtomicPercent, 2),
                            Convergance = Math.Round(result.ConfidenceFactor, 6)
                        };

                        QuantResultDataGrid.Items.Add(row);
                    }

                    totalW += result.WeightPercent;
                    totalA += result.AtomicPercent;
                }

                // The total row sets only symbol, weight and atomic values. Its other columns have
                // nothing to show.
                var rtotal = new DataGridRow();
                rtotal.Item = new
                {
                    ElementSymbol = "Total",
                    Weight = Math.Round(totalW, 2),
                    Atomic = Math.Round(totalA, 2)
                };

                QuantResultDataGrid.Items.Add(rtotal);

                // Passes the same settings to the viewer after the grid is filled.
                spectrumViewer.SEMQuantify(OIHelper.SEMQuantSettings);
            }
            catch (QuantificationException exception)
            {
                // Quantification errors are shown to the user. An ArgumentNullException is ignored
                // without a message.
                MessageBox.Show(exception.Message, "Quantification Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            catch (ArgumentNullException)
            {
            }
        }

        /// <summary>
        /// Set from each quantification result and raised for binding.
        /// </summary>
        public QuantAnalysisStatus Status
        {
            get
            {
                return status;
            }
            set
            {
                status = value;
                RaisePropertyChanged("Status");
            }
        }

        public string StatusMessage
        {
            get
            {
                return statusMessage;
            }
            set
            {
                statusMessage = value;
                RaisePropertyChanged("StatusMessage");
            }
        }

        private void CurrentSpectrumRadioButton_Click(object sender, RoutedEventArgs e)
        {
            // Each element-list option clears the other two checkboxes by hand, so only the chosen
            // one appears checked.
            OIHelper.SEMQuantSettings.TypeOfElementList = ElementListType.CurrentSpectrum;
            FixedListRadioButton.IsChecked = false;
            CurrentAndFixed.IsChecked = false;
        }

        private void FixedList_Click(object sender, RoutedEventArgs e)
        {
            OIHelper.SEMQuantSettings.TypeOfElementList = ElementListType.Fixed;
            // Choosing the fixed list also sets element 72 in the settings' element list.
            OIHelper.SEMQuantSettings.SetElement(72, true);
            CurrentAndFixed.IsChecked = false;
            CurrentSpectrumRadioButton.IsChecked = false;
        }

        private void CurrentAndFixed_Click(object sender, RoutedEventArgs e)
        {
            OIHelper.SEMQuantSettings.TypeOfElementList = ElementListType.CurrentAndFixed;
            FixedListRadioButton.IsChecked = false;
            CurrentSpectrumRadioButton.IsChecked = false;
        }

        private void AllElementsRadioButton_Click(object sender, RoutedEventArgs e)
        {
            // With no combined-element processing, normalisation is available and both
            // combined-element fields are disabled.
            OIHelper.SEMQuantSettings.ProcessingOption = ProcessingOption.None;
            NormalisedCheckBox.IsEnabled = true;
            CombinedElementTextBox.IsEnabled = false;
            NumberOfIonsTextBox.IsEnabled = false;
        }

        private void ElementByDifferenceRadioButton_Click(object sender, RoutedEventArgs e)
        {
            OIHelper.SEMQuantSettings.ProcessingOption = ProcessingOption.ElementByDifference;
            // Element by difference forces normalisation off and disables the checkbox, and
            // enables only the combined element field.
            NormalisedCheckBox.IsChecked = false;
            NormalisedCheckBox.IsEnabled = false;
            CombinedElementTextBox.IsEnabled = true;
            NumberOfIonsTextBox.IsEnabled = false;
        }

        private void ElementByStoichiometryRadioButton_Click(object sender, RoutedEventArgs e)
        {
            // Stoichiometry enables the number-of-ions field. DoQuant then sets the combined
            // element and ion type itself.
            OIHelper.SEMQuantSettings.ProcessingOption = ProcessingOption.ElementByStoichiometry;
            NormalisedCheckBox.IsEnabled = true;
            CombinedElementTextBox.IsEnabled = false;
            NumberOfIonsTextBox.IsEnabled = true;
        }

        private void AddDeconvolutionButton_Click(object sender, RoutedEventArgs e)
        {
            // The text box is cleared first and rebuilt from the settings' deconvolution list. If
            // the settings call throws, the exception message replaces the list instead.
            DeconvolutionElementListTextBox.Clear();
            
            try
            {
                OIHelper.SEMQuantSettings.SetDeconvolutionElement(CurrentDeconvolutionElement, true);

                foreach (int x in OIHelper.SEMQuantSettings.DeconvolutionElements)
                {
                    DeconvolutionElementListTextBox.Text += x.ToString(CultureInfo.InvariantCulture) +
                                                            Environment.NewLine;
                }
            }
            catch (FormatException exception)
            {
                DeconvolutionElementListTextBox.Text = exception.Message;
            }
            catch (ArgumentOutOfRangeException exception)
            {
                DeconvolutionElementListTextBox.Text = exception.Message;
            }
        }

        private void DeconvolutionRemoveButton_Click(object sender, RoutedEventArgs e)
        {
            DeconvolutionElementListTextBox.Clear();
            
            try
            {
                // Same rebuild as the add handler. Only a FormatException is turned into a message
                // here.
                OIHelper.SEMQuantSettings.SetDeconvolutionElement(CurrentDeconvolutionElement, false);

                foreach (int x in OIHelper.SEMQuantSettings.DeconvolutionElements)
                {
                    DeconvolutionElementListTextBox.Text += x.ToString(CultureInfo.InvariantCulture) +
                                                            Environment.NewLine;
                }
            }
            catch (FormatException exception)
            {
                DeconvolutionElementListTextBox.Text = exception.Message;
            }
        }

        private void DeconvolutionClearButton_Click(object sender, RoutedEventArgs e)
        {
            DeconvolutionElementListTextBox.Clear();
            // After clearing the settings, the loop re-lists whatever DeconvolutionElements still
            // reports.
            OIHelper.SEMQuantSettings.ClearDeconvolutionElements();

            foreach (int x in OIHelper.SEMQuantSettings.DeconvolutionElements)
            {
                DeconvolutionElementListTextBox.Text += x.ToString(CultureInfo.InvariantCulture) +
                                                        Environment.NewLine;
            }
        }

        private void IsCoatedCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // All three coating fields follow the checkbox. DoQuant parses them only when it is
            // checked.
            CoatingElementTextBox.IsEnabled = IsCoatedCheckBox.IsChecked.Value;
            DensityTextBox.IsEnabled = IsCoatedCheckBox.IsChecked.Value;
            ThicknessTextBox.IsEnabled = IsCoatedCheckBox.IsChecked.Value;
        }

        private void ThresholdingCheckBox_Click(object sender, RoutedEventArgs e)
        {
            SigmaLevelTextBox.IsEnabled = ThresholdingCheckBox.IsChecked.Value;
        }

        private void MultiselectCheckBox_CheckedChanged(object sender, RoutedEventArgs e)
        {
            // Switches the periodic table between single and multiple element selection.
            PeriodicTable.SelectionMode = MultiselectCheckBox.IsChecked.Value
                                                   ? SelectionMode.Multiple
                                                   : SelectionMode.Single;
        }
        
        private void ElementEnable_Checked(object sender, RoutedEventArgs e)
        {
            var element = sender as CheckBox;
            // The checkbox Tag carries the atomic number as a boxed int, which is passed to the
            // table to enable or disable that element.
            PeriodicTable.EnableElements(true, (int)element.Tag);
        }

        private void ElementEnable_Unchecked(object sender, RoutedEventArgs e)
        {
            var element = sender as CheckBox;
            PeriodicTable.EnableElements(false, (int)element.Tag);
        }

        private void CalculatePeakParameterButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Converts the selected symbol to an atomic number, then formats the peak centre
                // with 4 decimals in keV and the FWHM with 2 decimals in eV.
                int symbol = ElementProperties.GetAtomicNumberByElementSymbol(SelectedIdentifiedElement);
                IPeakParameters peakParameters = OIHelper.EdSpectrumProcessing.CalculatePeakParameters(spectrumViewer.Spectrum, symbol);
                tbEnergy.Text = String.Format(CultureInfo.InvariantCulture, "{0:F4} keV", peakParameters.Centre);
                tbFWHM.Text = String.Format(CultureInfo.InvariantCulture, "{0:F2} eV", peakParameters.FWHM);
            }
            catch (NullReferenceException) { }
            catch (FormatException) { }
            catch (InvalidOperationException) { }
        }

        private void GetPixelData_Click(object sender, RoutedEventArgs e)
        {
            // Pixel values are only read while no image is being acquired and an image is
            // displayed.
            if (!OIHelper.ImageAcquisitionController.IsAcquiring && imageViewer.DisplayImage != null)
            {
                try
                {
                    var tekImage = imageViewer.DisplayImage as IElectronImage;
                    int col = int.Parse(tbPointX.Text, CultureInfo.InvariantCulture);
                    int row = int.Parse(tbPointY.Text, CultureInfo.InvariantCulture);
                    // The X text is the column and the Y text the row. Each read appends a line
                    // such as " Point(3,5), Value: …".
                    sb.Append(String.Format(CultureInfo.CurrentCulture, " Point({0},{1}), Value: {2}", col, row,
                        tekImage.GetData(new System.Drawing.Point(col, row))));
                    sb.Append(Environment.NewLine);
                    tbImageData.Text = sb.ToString();
                }
                catch (ArgumentOutOfRangeException) { }
                catch (FormatException) { }
            }
        }

        private void WindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing the window is refused while a spectrum acquisition is running.
            e.Cancel = IsAcquiringSpectrum;
        }

        /// <summary>
        /// Loads the three bundled comparison spectra from application resources into
        /// comparisonSpectra, then binds the combo and selects the first one.
        /// </summary>
        private void LoadComparisonSpectra()
        {
            comparisonSpectra = new List<IEdSpectrum>();

            byte[] data;
            var info = Application.GetResourceStream(new Uri("/ComparisonSpectra/Nickel.spec", UriKind.Relative));
            data = new byte[info.Stream.Length];
            // Each resource is read with a single Read call sized to the stream's full length, and
            // the bytes are handed to the spectrum loader.
            info.Stream.Read(data, 0, (int)info.Stream.Length);
            comparisonSpectra.Add(DataFactory.LoadEdSpectrum(data));

            info = Application.GetResourceStream(new Uri("/ComparisonSpectra/Preview spectrum.spec", UriKind.Relative));
            data = new byte[info.Stream.Length];
            info.Stream.Read(data, 0, (int)info.Stream.Length);
            comparisonSpectra.Add(DataFactory.LoadEdSpectrum(data));

            info = Application.GetResourceStream(new Uri("/ComparisonSpectra/Tungsten particle.spec", UriKind.Relative));
            data = new byte[info.Stream.Length];
            info.Stream.Read(data, 0, (int)info.Stream.Length);
            comparisonSpectra.Add(DataFactory.LoadEdSpectrum(data));

            // Runs after InitializeComponent in the constructor, so the combo exists when it is
            // bound to ComparisonSpectra on the window.
            cbCompareSpectra.DataContext = this;
            cbCompareSpectra.SelectedIndex = 0;
        }

        #region notifypropertychange

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string propertyName)
        {
            // The null check skips raising when no listener is attached.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        private void ExcludeElementCombo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of the exclusion combo's current element moves the table highlight.
            if (e.PropertyName == "CurrentElement")
            {
                UpdateHighlightedElementInTable();
            }
        }

        /// <summary>
        /// The element coloured by UpdateHighlightedElementInTable. -1 means no element has been
        /// coloured yet.
        /// </summary>
        private int lastElementSet = -1;

        private void UpdateHighlightedElementInTable()
        {
            // Resets the previous highlight to transparent, so at most one element carries this
            // highlight colour at a time.
            if (lastElementSet != -1)
            {
                PeriodicTable.SetElementColor(lastElementSet, System.Windows.Media.Colors.Transparent);
            }

            // An opaque fixed colour applied to the combo's current element. Element colours are
            // switched on so it becomes visible.
            var color = System.Windows.Media.Color.FromArgb(255, 200, 255, 0);
            PeriodicTable.SetElementColor(ExcludeElementCombo.CurrentElement, color);
            PeriodicTable.ShowElementColors = true;
            lastElementSet = ExcludeElementCombo.CurrentElement;
            // Selecting the element raises the table's SelectedElement change, which
            // OnPropertyChanged turns into a marker update.
            PeriodicTable.SelectedElement = lastElementSet;
        }

        private void ExportTiffButton_Click(object sender, RoutedEventArgs e)
        {
            // First export: renders the visible viewer to TIFF bytes on the UI thread and writes
            // them to the temp folder.
            var bytes1 = spectrumViewer.CreateImage(ExportImageType.Tiff);
            File.WriteAllBytes(Path.Combine(Path.GetTempPath(), "zSpectrumSync.tiff"), bytes1);

            var spec = spectrumViewer.Spectrum;

            // Second export: builds an off-screen 500 by 500 viewer with a log Y axis and 8.0
            // maximum energy on a separate thread, then writes its TIFF to the temp folder.
            var thread = new Thread(new ThreadStart(() =>
            {
                var specTemp =
                    new SpectrumViewer
                    {
                        Width = 500,
                        Height = 500,
                        IsYAxisAutoScaleEnabled = true,
                        YAxisType = Spectrum.ScaleType.Log,
                        MaximumEnergy = 8.0,
                        Spectrum = spec
                    };

                var bytes2 = specTemp.CreateImage(ExportImageType.Tiff);
                File.WriteAllBytes(Path.Combine(Path.GetTempPath(), "zSpectrumAsync.tiff"), bytes2);
                // Shuts down the dispatcher of the viewer created on this thread once its image
                // has been written.
                specTemp.Dispatcher.InvokeShutdown();
            }))
            {
                // A background thread does not keep the process alive if the application exits
                // during the export.
                IsBackground = true
            };
            // WPF controls can only be created on an STA thread, so the apartment state is set
            // before the thread starts.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }
    }
}
