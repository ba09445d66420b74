/*
 * Runs a test window that acquires an image scan and an Ed map side by side, shows the live
 * spectrum and marks identified elements on a periodic table. The constructor creates both
 * controllers and their settings, subscribes to their started and finished events, fills the form
 * controls and starts a status timer. The Start button copies the form into the settings objects
 * and starts each acquisition that is idle. The Ed data object returned by StartAcquisition is
 * kept in a field that the event handlers, the identify timer and the periodic-table handler all
 * read. While a map runs, a one-second timer reruns element identification, and when the map
 * finishes, identification runs again and its result fills the periodic table.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

using NORVOLOR.Extender.Acquisition;
using NORVOLOR.Extender.Acquisition.Ed;
using NORVOLOR.Extender.Acquisition.Image;
using NORVOLOR.Extender.Controls;
using NORVOLOR.Extender.Data.Ed;
using NORVOLOR.Extender.Data.Image;

namespace NORVOLOR.Extender.WPF.Testharness {
    /// <summary>
    /// Interaction logic for EdMapAcquisition.xaml
    /// </summary>
    public partial class EdMapAcquisition : Window {

        /// <summary>
        /// Filled one viewer per finished image experiment and emptied when the next image
        /// experiment starts.
        /// </summary>
        private ObservableCollection<ImageViewer> elementMapImageViewers;
        private IEdMapAcquisitionController edMapAcquisitionController;
        private IEdMapSettings edMapSettings;
        /// <summary>
        /// Set only from StartAcquisition's return in StartEdMapAcquisition, so it stays null until
        /// the first map starts and other members test it or catch the errors that follow.
        /// </summary>
        private IEdMapAcquisitionData edMapAcquisitionData;

        private IImageAcquisitionController imageController;
        private IImageAcquisitionSettings imageAcquisitionSettings;
        private IElectronImage electronImage;
        /// <summary>
        /// Created at construction but started only while a map experiment runs.
        /// </summary>
        private DispatcherTimer identifyElementsTimer;

        DispatcherTimer acquisitionStatusTimer;

        /// <summary>
        /// Gets the element map image viewers.
        /// </summary>
        /// <value>
        /// The element map image viewers.
        /// </value>
        public ObservableCollection<ImageViewer> ElementMapImageViewers {
            get {
                return this.elementMapImageViewers;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [acquire until stopped].
        /// </summary>
        /// <value>
        /// <c>true</c> if [acquire until stopped]; otherwise, <c>false</c>.
        /// </value>
        public bool AcquireUntilStopped {
            get {
                // The maximum frame count stands for an open-ended run, which is why
                // StartEdMapAcquisition writes MaximumNumberOfFrames when "until stopped" is
                // chosen.
                return this.edMapSettings.ScanSettings.FrameCount >= this.edMapSettings.ScanCapabilities.MaximumNumberOfFrames;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [acquire fixed duration].
        /// </summary>
        /// <value>
        /// <c>true</c> if [acquire fixed duration]; otherwise, <c>false</c>.
        /// </value>
        public bool AcquireFixedDuration {
            get {
                return !this.AcquireUntilStopped;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EdMapAcquisition"/> class.
        /// </summary>
        public EdMapAcquisition() {
            InitializeComponent();
            this.elementMapImageViewers = new ObservableCollection<ImageViewer>();

            // Bindings in the XAML resolve against this window, so properties such as
            // ElementMapImageViewers are reachable from markup.
            this.DataContext = this;

            this.edMapAcquisitionController = AcquireFactory.CreateEdMapServer();
            this.edMapSettings = AcquireFactory.CreateEdMapSettings();
            // 1000 ticks of 100 ns each is 100 µs, the same value that the default "100" in the
            // map dwell box produces.
            this.edMapSettings.EdSettings.AcquisitionTime = new TimeSpan(1000);

            this.edMapSettings.Validate();

            this.imageController = AcquireFactory.CreateImageServer();
            this.imageAcquisitionSettings = AcquireFactory.CreateImageSettings();

            this.imageController.ExperimentStarted += new EventHandler<AcquisitionStartedEventArgs<IElectronImage[]>>(OnImageExperimentStarted);
            this.imageController.ExperimentFinished += new EventHandler<AcquisitionFinishedEventArgs<IElectronImage[]>>(OnImageExperimentFinished);

            this.edMapAcquisitionController.ExperimentStarted += new EventHandler<AcquisitionStartedEventArgs<IEdMapAcquisitionData>>(OnEdMapExperimentStarted);
            this.edMapAcquisitionController.ExperimentFinished += new EventHandler<AcquisitionFinishedEventArgs<IEdMapAcquisitionData>>(OnEdMapExperimentFinished);

            // These run after the controls and settings exist because they read capabilities and
            // set combo selections, and checking a radio button here already raises its Checked
            // handler.
            this.InitialImageSettingsContent();
            this.InitialEdMapSettingsContent();
            this.InitialSpectrumViewer();
            this.InitialProcessingSettingsContent();
            this.InitialTimers();
        }

        /// <summary>
        /// Initials the image settings content.
        /// </summary>
        private void InitialImageSettingsContent() {
            this.cbImageScanSize.ItemsSource = OIHelper.GetScanSizes(this.imageAcquisitionSettings.ScanCapabilities.MinimumPixelSize, this.imageAcquisitionSettings.ScanCapabilities.MaximumPixelSize);
            // Picks the fifth size when more than four exist, otherwise the last one; an empty
            // list yields -1, which leaves nothing selected.
            this.cbImageScanSize.SelectedIndex = this.cbImageScanSize.Items.Count > 4 ? 4 : this.cbImageScanSize.Items.Count - 1;
            this.cbInputSignal.ItemsSource = this.imageAcquisitionSettings.ImageCapabilities.AllowedInputSources;
            this.cbInputSignal.SelectedIndex = 0;

            this.txtBxNumOfFrame.Text = "1";

            this.tbImagePixelDwellTime.Text = "40";
        }

        /// <summary>
        /// Initials the element map settings content.
        /// </summary>
        private void InitialEdMapSettingsContent() {
            // Without a hardware connection the map combo boxes stay empty, and
            // StartEdMapAcquisition then starts no map.
            if (this.edMapSettings.EdCapabilities.HasHardwareConnection) {

                this.cbMapResolution.ItemsSource = OIHelper.GetScanSizes(this.edMapSettings.ScanCapabilities.MinimumPixelSize, this.edMapSettings.ScanCapabilities.MaximumPixelSize);
                this.cbMapResolution.SelectedIndex = this.cbMapResolution.Items.Count > 4 ? 4 : this.cbMapResolution.Items.Count - 1;

                #region set up frame count
                // Mirrors AcquireUntilStopped so the radio buttons start out matching the
                // settings' current frame count.
                if (edMapSettings.ScanSettings.FrameCount >= edMapSettings.ScanCapabilities.MaximumNumberOfFrames) {

                    this.rbUntilStopped.IsChecked = true;
                } else {

                    this.rbFixedDuration.IsChecked = true;
                }
                this.txtBxMapFrameCount.Text = "1";
                #endregion

                this.cbProcessTime.ItemsSource = this.edMapSettings.EdCapabilities.AllowedProcessTimes;
                // Fixed indexes assume the capability lists are long enough; a shorter list leaves
                // that combo without the intended default.
                this.cbProcessTime.SelectedIndex = 3;
                this.cbMapEnergyRange.ItemsSource = this.edMapSettings.EdCapabilities.AllowedEnergyRanges;

                this.cbMapEnergyRange.SelectedIndex = 1;
                this.cbNoOfChannel.ItemsSource = this.edMapSettings.EdCapabilities.AllowedNumberOfChannels;
                this.cbNoOfChannel.SelectedIndex = 1;

                this.tbMapPixelDwellTime.Text = "100";
            }
        }

        /// <summary>
        /// Initials the processing settings content.
        /// </summary>
        private void InitialProcessingSettingsContent() {
            ((INotifyCollectionChanged)this.currentPeriodicTable.IncludedElements).CollectionChanged += IncludedElements_CollectionChanged;
        }

        /// <summary>
        /// Initials the timers.
        /// </summary>
        private void InitialTimers() {
            this.acquisitionStatusTimer = new DispatcherTimer();
            this.acquisitionStatusTimer.Tick += new EventHandler(OnAcquisitionStatusTimer_Tick);
            this.acquisitionStatusTimer.Interval = TimeSpan.FromMilliseconds(100);
            // Polls both controllers every 100 ms for the status label and runs for the window's
            // lifetime.
            this.acquisitionStatusTimer.Start();

            this.identifyElementsTimer = new DispatcherTimer();
            // Its Tick handler is attached in OnEdMapExperimentStarted and removed in
            // OnEdMapExperimentFinished, so it carries no handler between maps.
            this.identifyElementsTimer.Interval = TimeSpan.FromMilliseconds(1000.0);
        }

        /// <summary>
        /// Initials the spectrum viewer.
        /// </summary>
        private void InitialSpectrumViewer() {
            this.currentSpectrumViewer.IsXAxisAutoScaleEnabled = false;
            this.currentSpectrumViewer.IsYAxisAutoScaleEnabled = true;
        }

        /// <summary>
        /// Adds the image.
        /// </summary>
        /// <param name="image">The image.</param>
        private void AddImage(IImageCorrection image) {
            // A bare viewer with no colour bar, header or scale bar, added to the bound collection
            // so the map area shows one tile per image.
            ImageViewer imageViewer = new ImageViewer();
            imageViewer.BorderThickness = new Thickness(0.5, 0.5, 0.5, 0.5);
            imageViewer.BorderBrush = Brushes.Gray;
            imageViewer.IsColourBarVisible = false;
            imageViewer.IsHeaderVisible = false;
            imageViewer.IsScaleBarVisible = false;
            imageViewer.DisplayImage = image;
            this.elementMapImageViewers.Add(imageViewer);
        }
        #region remote controller event handlers

        #region public event Handlers
        /// <summary>
        /// Called when [image experiment started].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="AcquisitionStartedEventArgs{IElectronImage[]}"/> instance containing the event data.</param>
        private void OnImageExperimentStarted(object sender, AcquisitionStartedEventArgs<IElectronImage[]> e) {

            // Shows the first image of the new experiment and clears earlier tiles; an empty array
            // makes the indexer throw.
            this.currentImageViewer.DisplayImage = e.Value[0];
            this.ElementMapImageViewers.Clear();
        }

        /// <summary>
        /// Called when [ed map experiment started].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnEdMapExperimentStarted(object sender, EventArgs e) {

            // Reads the field assigned in StartEdMapAcquisition, so the viewer shows the spectrum
            // object of the latest started map.
            this.currentSpectrumViewer.Spectrum = this.edMapAcquisitionData.EdSpectrum;
            this.currentPeriodicTable.ClearAll();
            // Starts the table from the auto-ID known elements, replacing any earlier picks.
            this.currentPeriodicTable.IncludeElements(OIHelper.AutoIdSettings.KnownElements.ToArray());

            // The handler is attached per map run rather than once, matching its removal in
            // OnEdMapExperimentFinished.
            this.identifyElementsTimer.Tick += new EventHandler(OnIdentifyElementsTimer_Tick);
            this.identifyElementsTimer.Start();
        }

        /// <summary>
        /// Called when [image experiment finished].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="AcquisitionFinishedEventArgs{IElectronImage[]}"/> instance containing the event data.</param>
        private void OnImageExperimentFinished(object sender, AcquisitionFinishedEventArgs<IElectronImage[]> e) {

            this.AddImage(e.Value[0]);
        }
        #endregion
        #region EDS Event Handlers
        /// <summary>
        /// Called when [ed map experiment finished].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnEdMapExperimentFinished(object sender, EventArgs e) {

            // Queued on the window's dispatcher, so it runs later rather than before the steps
            // that follow.
            Dispatcher.BeginInvoke(new Action(UpdateSpectrumResult));

            this.identifyElementsTimer.Stop();
            // Delegate removal matches by target and method, so this new delegate detaches the one
            // added at start.
            this.identifyElementsTimer.Tick -= new EventHandler(OnIdentifyElementsTimer_Tick);

            // Unlike the timer tick, this call is not wrapped, so its exceptions reach the
            // controller's event raiser.
            this.AutoId();
            this.UpdatePeriodicTable();
        }
        #endregion
        #endregion

        #region auto id

        /// <summary>
        /// Keeps the spectrum's identified elements in step with the table: added atomic numbers
        /// are marked, removed ones cleared, and other actions change nothing but still refresh the
        /// labels.
        /// </summary>
        private void IncludedElements_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {

            // Before the first map, or while its spectrum is null, table edits are not mirrored
            // anywhere.
            if (this.edMapAcquisitionData != null && this.edMapAcquisitionData.EdSpectrum != null) {

                switch (e.Action) {
                    case NotifyCollectionChangedAction.Add:

                        // The collection items must be boxed ints, or Cast throws
                        // InvalidCastException.
                        foreach (int atomicNumber in e.NewItems.Cast<int>()) {

                            this.edMapAcquisitionData.EdSpectrum.SetIdentifiedElement(atomicNumber, true);
                        }
                        break;

                    case NotifyCollectionChangedAction.Remove:
                        foreach (int atomicNumber in e.OldItems.Cast<int>()) {

                            this.edMapAcquisitionData.EdSpectrum.SetIdentifiedElement(atomicNumber, false);
                        }
                        break;
                }
                this.UpdateSpectrumPeakLabels();
            }
        }

        private void UpdateSpectrumPeakLabels() {
            // Label refresh is best-effort: these two exceptions end it silently and leave the
            // labels as they were.
            try {
                OIHelper.EdSpectrumProcessing.UpdatePeakLabels(edMapAcquisitionData.EdSpectrum);
            } catch (ArgumentNullException) {
                return;
            } catch (InvalidOperationException) {
                return;
            }
        }

        /// <summary>
        /// Identifies elements in the current spectrum with the shared auto-ID settings, then
        /// redraws the peak labels to match.
        /// </summary>
        private void AutoId() {
            OIHelper.EdSpectrumProcessing.IdentifyElements(edMapAcquisitionData.EdSpectrum, OIHelper.AutoIdSettings);
            UpdateSpectrumPeakLabels();
        }

        private void UpdatePeriodicTable() {
            // Adds every identified element to the table; because that list changes,
            // IncludedElements_CollectionChanged also marks the same elements on the spectrum.
            currentPeriodicTable.IncludeElements(this.edMapAcquisitionData.EdSpectrum.IdentifiedElements.ToArray());
        }

        private void UpdateSpectrumResult() {
            OIHelper.EdSpectrumProcessing.IdentifyElements(edMapAcquisitionData.EdSpectrum, OIHelper.AutoIdSettings);
        }

        #endregion

        #region Button event handler

        /// <summary>
        /// Handles the Click event of the BtnStart control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void BtnStart_Click(object sender, RoutedEventArgs e) {

            // Check if acquisition is in progress
            if (!this.imageController.IsAcquiring) {

                // Each acquisition starts only when its own controller is idle, so pressing Start
                // during a run leaves that run alone and can still start the other one.
                this.StartImageScanAcquisition();
            }

            if (!this.edMapAcquisitionController.IsAcquiring) {

                this.StartEdMapAcquisition();
            }
        }

        /// <summary>
        /// Handles the Click event of the BtnStop control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void BtnStop_Click(object sender, RoutedEventArgs e) {

            // Check if ed acquisition is in progress
            if (this.edMapAcquisitionController.IsAcquiring) {
                // The map stops first, then the image scan, and each stop happens only when that
                // acquisition is running.
                this.edMapAcquisitionController.StopAcquisition();
            }

            // Check if image acquisition is in progress
            if (this.imageController.IsAcquiring) {
                this.imageController.StopAcquisition();
            }
        }

        #endregion

        #region Radio button checked event handler

        /// <summary>
        /// Hides the frame-count input because an open-ended map ignores it, and adds margin so the
        /// layout keeps its spacing.
        /// </summary>
        private void RbUntilStopped_Checked(object sender, RoutedEventArgs e) {
            this.txtBlkMapFrameCount.Visibility = Visibility.Collapsed;
            this.txtBxMapFrameCount.Visibility = Visibility.Collapsed;
            this.rbFixedDuration.Margin = new Thickness(14, 3, 3, 10);
        }

        private void RbFixedDuration_Checked(object sender, RoutedEventArgs e) {
            this.txtBlkMapFrameCount.Visibility = Visibility.Visible;
            this.txtBxMapFrameCount.Visibility = Visibility.Visible;
            this.rbFixedDuration.Margin = new Thickness(14, 0, 0, 0);
        }

        #endregion

        #region timers event handlers
        void OnIdentifyElementsTimer_Tick(object sender, EventArgs e) {
            // AutoId runs every second against a spectrum that is still filling; these two
            // exceptions skip one tick, and the timer keeps going.
            try {
                this.AutoId();
            } catch (ArgumentNullException) {
                return;
            } catch (InvalidOperationException) {
                return;
            }
        }

        void OnAcquisitionStatusTimer_Tick(object sender, EventArgs e) {
            if (this.imageController.IsAcquiring || this.edMapAcquisitionController.IsAcquiring) {
                this.lbAcquisitionStatus.Visibility = Visibility.Visible;
            } else {
                // Hidden, not Collapsed, keeps the label's space so the layout does not jump
                // between ticks.
                this.lbAcquisitionStatus.Visibility = Visibility.Hidden;
            }
        }
        #endregion

        private void StartImageScanAcquisition() {

            #region assemble image acquisition parameters

            var imageSettings = this.imageAcquisitionSettings.ImageSettings;
            var imageCapabilities = this.imageAcquisitionSettings.ImageCapabilities;

            IImageScanSettings scanSettings = this.imageAcquisitionSettings.ScanSettings;

            // Non-numeric text makes int.Parse throw FormatException, which this method does not
            // catch.
            int dwellTime = int.Parse(this.tbImagePixelDwellTime.Text, CultureInfo.InvariantCulture);
            // Clamps the dwell into the capability range, so a value above the maximum becomes the
            // maximum, and the default 40 is kept when it lies inside the range.
            if (dwellTime > imageCapabilities.MaximumImageDwellMicroseconds) {
                imageSettings.DwellTimeMicroSeconds = imageCapabilities.MaximumImageDwellMicroseconds;
            } else if (dwellTime < imageCapabilities.MinimumImageDwellMicroseconds) {
                imageSettings.DwellTimeMicroSeconds = imageCapabilities.MinimumImageDwellMicroseconds;
            } else {
                imageSettings.DwellTimeMicroSeconds = dwellTime;
            }

            // ToList takes a snapshot before every source is disabled; enabling the selected one
            // afterwards leaves exactly that source on among those listed.
            var sources = imageSettings.InputSources.ToList();
            sources.ForEach(i => imageSettings.EnableInputSource(i.Key, false));
            imageSettings.EnableInputSource((ImageInputSources)this.cbInputSignal.SelectedItem, true);

            scanSettings.FrameCount = int.Parse(this.txtBxNumOfFrame.Text, CultureInfo.InvariantCulture);

            var rect = new Rect(new Point(0, 0), new Point(10, 10));
            // The region is a fixed 10 by 10 rectangle; the scale factor is the reciprocal of the
            // chosen scan size, so "512" gives about 0.00195.
            var resolutionScaleFactor = 1.0 / double.Parse(this.cbImageScanSize.Text, CultureInfo.InvariantCulture);

            scanSettings.AcquisitionRegion.CreateRectangleRegion(rect, resolutionScaleFactor);

            #endregion

            // If the hardware is not ready, nothing starts and no message is shown.
            if (this.imageController.IsImageHardwareReady(this.imageAcquisitionSettings)) {

                try {

                    // FirstOrDefault yields null when the controller returns an empty array.
                    this.electronImage = this.imageController.StartAcquisition(this.imageAcquisitionSettings).FirstOrDefault();

                } catch (InvalidSettingsException exc) {

                    StringBuilder sb = new StringBuilder("Invalid settings have been supplied:");
                    sb.AppendLine();

                    // Each validation error goes on its own indented line below the heading; other
                    // exception types are not caught here.
                    exc.ValidationResults.ValidationErrors.ToList().ForEach(ve => sb.AppendFormat(CultureInfo.CurrentCulture, "{0}      {1}", Environment.NewLine, ve));
                    MessageBox.Show(sb.ToString(), "Invalid settings", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
        }

        private void StartEdMapAcquisition() {

            // Without a hardware connection these combos were never filled, so the method returns
            // before touching any settings.
            if (this.cbMapEnergyRange.SelectedValue == null || this.cbNoOfChannel.SelectedValue == null || this.cbProcessTime.SelectedValue == null) {
                return;
            }

            // set spectrum to null
            this.currentSpectrumViewer.Spectrum = null;

            #region Assemble acquisition parameters
            // The casts unbox SelectedValue and need each item to be a boxed int.
            this.edMapSettings.EdSettings.EnergyRange = (int)this.cbMapEnergyRange.SelectedValue;
            this.edMapSettings.EdSettings.NumberOfChannels = (int)this.cbNoOfChannel.SelectedValue;
            this.edMapSettings.EdSettings.ProcessTime = (int)this.cbProcessTime.SelectedValue;

            if (string.IsNullOrEmpty(this.tbMapPixelDwellTime.Text.Trim())) {
                // An empty box gives 100 ticks, which is 10 µs.
                this.edMapSettings.EdSettings.AcquisitionTime = new TimeSpan(100);
            } else {
                // Text in microseconds becomes seconds, then 100 ns ticks: "100" gives 0.0001 s
                // times 10,000,000, which is 1000 ticks.
                double microSeconds = double.Parse(this.tbMapPixelDwellTime.Text, CultureInfo.InvariantCulture) * 0.000001;
                long ticks = (long)Math.Round(microSeconds * 10000000);
                this.edMapSettings.EdSettings.AcquisitionTime = new TimeSpan(ticks);
            }

            // A fixed frame count outside the capability range, or an empty box, falls back to one
            // frame; with a maximum of 100, "150" gives 1.
            if (this.rbFixedDuration.IsChecked == true) {

                if (string.IsNullOrEmpty(this.txtBxMapFrameCount.Text.Trim())) {
                    this.edMapSettings.ScanSettings.FrameCount = 1;
                } else {

                    var frameCount = int.Parse(this.txtBxMapFrameCount.Text, CultureInfo.InvariantCulture);

                    if (frameCount >= this.edMapSettings.ScanCapabilities.MinimumNumberOfFrames && frameCount <= this.edMapSettings.ScanCapabilities.MaximumNumberOfFrames) {

                        this.edMapSettings.ScanSettings.FrameCount = int.Parse(this.txtBxMapFrameCount.Text, CultureInfo.InvariantCulture);
                    } else {
                        this.edMapSettings.ScanSettings.FrameCount = 1;
                    }
                }
            } else if (this.rbUntilStopped.IsChecked == true) {
                // Writing the maximum makes AcquireUntilStopped report true for this run.
                this.edMapSettings.ScanSettings.FrameCount = this.edMapSettings.ScanCapabilities.MaximumNumberOfFrames;
            }

            var rect = new Rect(new Point(0, 0), new Point(10, 10));
            // Same fixed rectangle as the image scan, scaled by the reciprocal of the chosen map
            // resolution.
            var resolutionScaleFactor = 1.0 / double.Parse(this.cbMapResolution.Text, CultureInfo.InvariantCulture);

            this.edMapSettings.ScanSettings.AcquisitionRegion.CreateRectangleRegion(rect, resolutionScaleFactor);
            #endregion

            if (this.edMapAcquisitionController.IsEdHardwareReady(this.edMapSettings)) {
                // Assigned only after StartAcquisition returns, and left unchanged when the
                // hardware is not ready.
                this.edMapAcquisitionData = this.edMapAcquisitionController.StartAcquisition(this.edMapSettings);
            }
        }
    }
}
