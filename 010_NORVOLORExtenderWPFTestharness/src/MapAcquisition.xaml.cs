/*
 * Hosts an energy-dispersive map acquisition and processing panel that binds to itself as its own
 * data context. Start builds detector and timing settings, validates them and hands them to a map
 * controller, whose started and finished events capture the acquisition data and add each labelled
 * map to a list. Processing buttons then run auto identification on the captured spectrum and
 * start FLS or window-integral processing, replacing and disposing the previous processor and
 * element images through property setters. Filter choices are kept consistent through a static
 * filter-to-size table and are reapplied to every element image. A separate linescan path follows
 * the same pattern with its own server and data.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using NORVOLOR.Extender.Acquisition;
using NORVOLOR.Extender.Acquisition.Ed;
using NORVOLOR.Extender.Data.Ed;
using NORVOLOR.Extender.Data.Image;
using NORVOLOR.Extender.Data.Region;
using NORVOLOR.Extender.Processing.Ed;
using NORVOLOR.Extender.Processing;

namespace NORVOLOR.Extender.WPF.Testharness
{
    /// <summary>
    /// Interaction logic for MapAcquisition.xaml
    /// </summary>
    public partial class MapAcquisition : UserControl, INotifyPropertyChanged
    {
        #region Private members

        /// <summary>
        /// Readonly list built once in the constructor, with one model per entry of the settings'
        /// hardware-enabled dictionary. The primary detector setter filters it to produce the
        /// secondary list.
        /// </summary>
        private readonly List<DetectorEnableModel> enabledDetectors;
        private EdHardwareId primaryHardwareId;
        /// <summary>
        /// Held as a private copy of whatever list is assigned to SecondaryHardwareIds.
        /// StartButton_Click reads each entry's enable flag from it.
        /// </summary>
        private List<DetectorEnableModel> secondaryHardwareIds;

        private IEdMapAcquisitionController controller;
        private IEdSpectrum spectrum;
        private ObservableCollection<IEdMap> acquiredMaps;
        private IEdMap selectedMap;

        private IReadOnlyList<IEdMapImage> elementMaps;
        private IReadOnlyList<IEdLinescan> elementLinescans;
        private double progressPercentage;
        /// <summary>
        /// Captured in OnExperimentStarted and used by the map processing buttons. While it is
        /// null, those buttons do nothing.
        /// </summary>
        private IEdMapAcquisitionData mapData;
        /// <summary>
        /// Captured when a linescan experiment starts and used by the linescan processing buttons,
        /// which do nothing while it is null.
        /// </summary>
        private IEdLinescanAcquisitionData lineData;

        private IEdMapProcessor mapProcessor;
        private IEdLineProcessor lineProcessor;
        private IAutoIdSettings autoIdSettings;
        private IEdSpectrumProcessing spectrumProcessing;

        private string mapName;

        #endregion

        public MapAcquisition()
        {
            // Field initialisers run before this body, so the filter collections already exist
            // here. The size list is seeded with the sizes allowed for N_A, so the First call
            // below has an entry to pick.
            foreach (var sizeFilter in GetAllowedFilterSizesForMethod(ImageFilter.N_A))
            {
                ImageFiltersSizes.Add(sizeFilter);
            }

            SelectedImageFilter = ImageFilters.First();
            SelectedImageFilterSize = ImageFiltersSizes.First();

            // DataContext is set to the control itself before the design-mode check. The bindings
            // therefore resolve even in the designer, where Settings and the controller stay null.
            InitializeComponent();
            this.DataContext = this;

            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                this.autoIdSettings = ProcessingFactory.CreateAutoIdSettings();
                this.spectrumProcessing = ProcessingFactory.CreateSpectrumProcessing();

                // Everything from here on needs the acquisition and processing factories, so it
                // runs only outside the designer.
                Settings = AcquireFactory.CreateEdMapSettings();

                var blockSize = 0.0078125;
                // The block size value is passed to CreateFullFieldRegion unchanged, so the
                // acquisition region covers the full field. The frame count is set to one frame.
                Settings.ScanSettings.AcquisitionRegion.CreateFullFieldRegion(blockSize);
                Settings.ScanSettings.FrameCount = 1;

                enabledDetectors = Settings.EdSettings.IsHardwareEnabled.Select(i => new DetectorEnableModel(i.Key, i.Value)).ToList();
                // Assigning through the property rather than the field means that, when the value
                // changes, the secondary detector list is rebuilt from enabledDetectors without
                // the primary.
                PrimaryHardwareId = Settings.EdSettings.PrimaryHardwareId;

                controller = AcquireFactory.CreateEdMapServer();
                // The controller's events drive the rest of the workflow. The started event
                // captures data that the processing buttons need, and the finished event stores
                // the finished map.
                controller.ExperimentStarted += OnExperimentStarted;
                controller.ExperimentFinished += OnExperimentFinished;

                acquiredMaps = new ObservableCollection<IEdMap>();
            }
        }
       
        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void StartButton_Click(object sender, RoutedEventArgs e)
        {
            // Assigning null through the ElementMaps setter disposes the element images from the
            // last processing run before the new acquisition begins.
            ElementMaps = null;
            ProgressPercentage = 0;

            var settings = Settings.EdSettings;
            var scanSettings = Settings.ScanSettings;

            // Applies each secondary detector's checkbox state to the device settings before the
            // primary is assigned. This keeps the enabled set in step with what the user selected.
            foreach (var hardware in secondaryHardwareIds)
            {
                settings.EnableDevice(hardware.EdHardwareId, hardware.IsDetectorEnabled);
            }

            settings.PrimaryHardwareId = primaryHardwareId;
            settings.AcquisitionMode = EdAcquireMode.Integral;
            settings.AcquisitionTime = TimeSpan.FromMilliseconds(1.0);
            settings.TimeMode = EdTimeMode.ClockTime;

            // Validation runs on the fully populated settings. When it fails, each error is shown
            // on its own line and the acquisition is not started.
            var validationResult = Settings.Validate();
            if (!validationResult.IsValid)
            {
                System.Windows.MessageBox.Show(
                    string.Join(Environment.NewLine, validationResult.ValidationErrors),
                    "Invalid acquisition settings");
                return;
            }

            controller.StartAcquisition(Settings);
        }

        private void StopButton_Click(object sender, RoutedEventArgs e)
        {
            // Stopping uses FinishAndSave mode, so the acquisition is ended through the controller
            // rather than discarded locally.
            controller.StopAcquisition(ExperimentStopMode.FinishAndSave);
        }

        private void OnExperimentStarted(object sender, AcquisitionStartedEventArgs<IEdMapAcquisitionData> e)
        {
            Spectrum = e.Value.EdSpectrum;
            // Stored so that the FLS and window-integral buttons can process the data from this
            // experiment.
            mapData = e.Value;
        }

        private void OnExperimentFinished(object sender, AcquisitionFinishedEventArgs<IEdMapAcquisitionData> e)
        {
            // The null-conditional means that a finished event with no value, or no map, adds
            // nothing to the list.
            var map = e.Value?.EdMap;

            if (map != null)
            {
                // Falls back to the "EDS Data" label when the user left the name null or empty.
                // Otherwise the map takes the typed name.
                if (string.IsNullOrEmpty(MapName))
                {
                    map.Label = "EDS Data";
                }
                else
                {
                    map.Label = MapName;
                }

                // The add and the selection are queued to the control's dispatcher. This way the
                // bound ObservableCollection and SelectedMap are changed on the UI thread,
                // whatever thread raises the event.
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    acquiredMaps.Add(map);
                    SelectedMap = map;
                }));
            }
        }

        public string MapName
        {
            get => mapName;
            set
            {
                mapName = value;
                RaisePropertyChanged(nameof(MapName));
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

        public IEdMapSettings Settings { get; }

        public EdHardwareId PrimaryHardwareId
        {
            get => primaryHardwareId;
            set
            {
                // The early return skips both the notification and the rebuild of the secondary
                // list when the same detector is reassigned.
                if (primaryHardwareId == value)
                {
                    return;
                }

                primaryHardwareId = value;
                RaisePropertyChanged(nameof(PrimaryHardwareId));

                // For example, with detectors A, B and C and primary B, the secondary list becomes
                // A and C. The primary detector is therefore never offered as a secondary.
                SecondaryHardwareIds = enabledDetectors.Where(i => i.EdHardwareId != value).ToList();
            }
        }

        public IReadOnlyList<DetectorEnableModel> SecondaryHardwareIds
        {
            get => secondaryHardwareIds;
            set
            {
                // ToList stores a fresh copy, so later changes to the caller's sequence do not
                // change the list. A null value throws here.
                secondaryHardwareIds = value.ToList();
                RaisePropertyChanged(nameof(SecondaryHardwareIds));
            }
        }

        public ObservableCollection<IEdMap> AcquiredMaps => acquiredMaps;

        public IEdMap SelectedMap
        {
            get => selectedMap;
            set
            {
                selectedMap = value;
                RaisePropertyChanged(nameof(SelectedMap));
            }
        }

        /// <summary>
        /// Order matters: the constructor selects the first entry, N_A, as the initial filter.
        /// </summary>
        private ObservableCollection<ImageFilter> imageFilters = new ObservableCollection<ImageFilter>
                 {
                     ImageFilter.N_A,
                     ImageFilter.Kfilter,
                     ImageFilter.Gaussian,
                 };

        public ObservableCollection<ImageFilter> ImageFilters
        {
            get { return imageFilters; }
        }

        private ObservableCollection<ImageFilterSize> imageFiltersSizes = new ObservableCollection<ImageFilterSize>();

        public ObservableCollection<ImageFilterSize> ImageFiltersSizes
        {
            get { return imageFiltersSizes; }
        }

        private ImageFilter selectedImageFilter;
        private ImageFilterSize selectedImageFilterSize;

        public ImageFilter SelectedImageFilter
        {
            get { return selectedImageFilter; }
            set
            {
                if (selectedImageFilter != value)
                {
                    selectedImageFilter = value;
                    RaisePropertyChanged(nameof(SelectedImageFilter));
                    UpdateImageFilterSizes();

                    SetMapImageFilters();

                }
            }
        }

        public ImageFilterSize SelectedImageFilterSize
        {
            get { return selectedImageFilterSize; }
            set
            {
                // The inequality check keeps repeated assignments from re-filtering every element
                // image.
                if (selectedImageFilterSize != value)
                {
                    selectedImageFilterSize = value;

                    RaisePropertyChanged(nameof(SelectedImageFilterSize));

                    SetMapImageFilters();
                }
            }
        }

        /// <summary>
        /// Maps each filter to the sizes it accepts. The first size listed becomes the default when
        /// that filter is chosen, so Gaussian defaults to 5x5.
        /// </summary>
        private static readonly Dictionary<ImageFilter, IEnumerable<ImageFilterSize>> FilterSettings =
   new Dictionary<ImageFilter, IEnumerable<ImageFilterSize>>
   {
                { ImageFilter.N_A, new[] { ImageFilterSize.N_A }},
                { ImageFilter.Kfilter, new[] { ImageFilterSize.N_A }},
                { ImageFilter.Gaussian, new[] { ImageFilterSize.Size5x5, ImageFilterSize.Size3x3 }}
   };
        /// <summary>
        /// Returns all <see cref="ImageFilterSize"/> options that are allowed given the specified <paramref name="method"/>
        /// </summary>
        /// <param name="method"></param>
        /// <returns></returns>
        public static IEnumerable<ImageFilterSize> GetAllowedFilterSizesForMethod(ImageFilter method)
        {
            // A filter missing from the table throws ArgumentOutOfRangeException rather than
            // returning an empty sequence. This matters because UpdateImageFilterSizes indexes the
            // first entry.
            if (FilterSettings.TryGetValue(method, out var sizes))
                return sizes;

            throw new ArgumentOutOfRangeException(nameof(method));
        }

        private void UpdateImageFilterSizes()
        {
            // The list is cleared and refilled in place, because the bound combo box observes this
            // same collection instance.
            ImageFiltersSizes.Clear();
            foreach (var size in GetAllowedFilterSizesForMethod(SelectedImageFilter))
            {
                ImageFiltersSizes.Add(size);
            }

            // If the current size already equals the new first entry, the setter would do nothing,
            // so the change is raised by hand for the cleared combo box to reselect it. For
            // example, switching from N_A to Kfilter keeps size N_A and takes this branch.
            // Switching to Gaussian assigns 5x5 through the setter, which also reapplies the
            // filters.
            if (SelectedImageFilterSize == ImageFiltersSizes[0])
            {
                RaisePropertyChanged(nameof(SelectedImageFilterSize));
            }
            else
            {
                SelectedImageFilterSize = ImageFiltersSizes[0];
            }
        }

        private void DeleteMapButton_Click(object sender, RoutedEventArgs e)
        {
            var map = selectedMap;

            if (map == null)
            {
                return;
            }

            // The map is removed from the controller, disposed and removed from the list, in that
            // order. Selection then moves to the last remaining map, or to null when the list is
            // empty.
            controller.Delete(map);
            map.Dispose();
            acquiredMaps.Remove(map);
            SelectedMap = acquiredMaps.LastOrDefault();
        }

        private void StartFLSProcessing(IEdMapAcquisitionData mapData)
        {
            // Auto identification runs first so the map carries its identified elements when
            // processing starts. Its own errors are caught inside it, so processing still proceeds
            // if it fails.
            PerformAutoId(mapData);

            var flsProcessor = ProcessingFactory.CreateEdMapFLSProcessor();
            var flsSettings = ProcessingFactory.CreateEdMapFLSSettings();

            try
            {
                // Assigning through MapProcessor cancels, unhooks and disposes any previous map
                // processor, and hooks progress reporting on this one before it starts.
                MapProcessor = flsProcessor;

                // The returned images replace the previous ones through the ElementMaps setter,
                // which disposes the old images. The current filter selection is then applied to
                // the new images.
                ElementMaps = flsProcessor.StartProcessing(mapData, flsSettings);

                SetMapImageFilters();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Error starting FLS processing");
            }
        }

        private void StartFLSProcessing(IEdLinescanAcquisitionData lineData)
        {
            PerformAutoId(lineData);

            var flsProcessor = ProcessingFactory.CreateEdLineFLSProcessor();
            // The linescan path uses the map FLS settings factory for its settings.
            var flsSettings = ProcessingFactory.CreateEdMapFLSSettings();

            try
            {
                LineProcessor = flsProcessor;

                // Results go straight to the field, so no change notification is raised. The
                // linescans are read later by the line progress handler.
                this.elementLinescans = flsProcessor.StartProcessing(lineData, flsSettings);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Error starting FLS processing");
            }
        }

        /// <summary>
        /// Applies the selected filter and size to every element image. It does nothing when no
        /// processing result exists yet.
        /// </summary>
        private void SetMapImageFilters()
        {
            if (ElementMaps != null)
            {
                foreach (var elementMap in ElementMaps)
                {
                    elementMap.SetImageFilter(SelectedImageFilter, SelectedImageFilterSize);
                }
            }
        }

        private void StartWindowIntegralProcessing(IEdMapAcquisitionData mapData)
        {
            PerformAutoId(mapData);

            var wiProcessor = ProcessingFactory.CreateEdMapWindowIntegralProcessor();
            var wiSettings = ProcessingFactory.CreateEdMapWindowIntegralSettings();

            try
            {
                // This is the same replacement sequence as the FLS path, so only one map processor
                // is active at a time, whichever method started it.
                MapProcessor = wiProcessor;

                ElementMaps = wiProcessor.StartProcessing(mapData, wiSettings);

                SetMapImageFilters();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Error starting window integral processing");
            }
        }

        private void StartWindowIntegralProcessing(IEdLinescanAcquisitionData lineData)
        {
            PerformAutoId(lineData);

            var wiLineProcessor = ProcessingFactory.CreateEdLineWindowIntegralProcessor();
            var wiSettings = ProcessingFactory.CreateEdMapWindowIntegralSettings();

            try
            {
                LineProcessor = wiLineProcessor;

                // As in the FLS linescan path, the result is stored in the field without
                // notification.
                this.elementLinescans =  wiLineProcessor.StartProcessing(lineData, wiSettings);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Error starting window integral processing");
            }
        }

        private IEdMapProcessor MapProcessor
        {
            get => mapProcessor;
            set
            {
                // The guard stops the processor being reassigned from cancelling and disposing
                // itself.
                if (mapProcessor == value)
                {
                    return;
                }

                var currentProcessor = mapProcessor;
                if (currentProcessor != null)
                {
                    // The old processor is cancelled before its handler is removed and it is
                    // disposed. This keeps a late progress event from reaching the control after
                    // it has been replaced.
                    currentProcessor.CancelProcessing();
                    currentProcessor.ProgressChanged -= OnMapProcessingProgressChanged;
                    currentProcessor.Dispose();
                }

                mapProcessor = value;

                if (value != null)
                {
                    // Only the progress event is hooked. It feeds the progress bar and the
                    // brightness updates.
                    value.ProgressChanged += OnMapProcessingProgressChanged;
                }
            }
        }


        private IEdLineProcessor LineProcessor
        {
            get => lineProcessor;
            set
            {
                if (lineProcessor == value)
                {
                    return;
                }

                // Mirrors the map processor swap: cancel the current line processor, detach its
                // handlers, dispose it, then hook progress on the new one.
                var currentProcessor = lineProcessor;
                if (currentProcessor != null)
                {
                    currentProcessor.CancelProcessing();
                    currentProcessor.ProcessingInitialising -= OnLineProcessingProgressINitialising;
                    currentProcessor.ProgressChanged -= OnLineProcessingProgressChanged;
                    currentProcessor.ProcessingComplete -= OnLineProcessingProgressComplete;
                    currentProcessor.Dispose();
                }

                lineProcessor = value;

                if (value != null)
                {
                    value.ProgressChanged += OnLineProcessingProgressChanged;
                }
            }
        }

        private void OnLineProcessingProgressComplete(object sender, LineProcessingCompleteEventArgs e)
        {
        }

        private void OnLineProcessingProgressINitialising(object sender, LineProcessingInitialisingEventArgs e)
        {
        }

        private void OnMapProcessingProgressChanged(object sender, ProcessingProgressEventArgs e)
        {
            // Progress is forwarded for every state. The per-image work below runs only while
            // processing is still in progress.
            ProgressPercentage = e.ProgressPercentage;

            if (e.State == ProcessingProgressState.InProgress)
            {
                if (elementMaps != null)
                {
                    // Auto brightness is reapplied to each element image on every in-progress
                    // report, so the displayed images stay scaled as their data grows.
                    elementMaps.ToList().ForEach(i =>
                    {
                        i.AutoBrightness();
                    });

                    var firstMap = elementMaps.OfType<IEdMapImage>().FirstOrDefault();
                    if (firstMap != null)
                    {
                        int pixelCount = firstMap.Height * firstMap.Width;

                        var countsPerSecond = new float[pixelCount];
                        firstMap.GetData(countsPerSecond);

                        var liveTimes = new float[pixelCount];
                        mapData.EdMap.GetLiveTimes(firstMap.BinFactor, liveTimes);

                        Enumerable.Range(0, pixelCount).Sum(i => countsPerSecond[i] * liveTimes[i]);
                    }
                }
            }
        }

        private void OnLineProcessingProgressChanged(object sender, ProcessingProgressEventArgs e)
        {
            // As with maps, the percentage is passed straight to the bound progress property.
            ProgressPercentage = e.ProgressPercentage;


            if (e.State == ProcessingProgressState.InProgress)
            {
                if (elementLinescans != null)
                {
                    // Builds one line per linescan: its label, then at most its first ten values
                    // at two decimals in the current culture, then an ellipsis. For example, a
                    // label X with values 1.234 and 5 gives "X 1.23 5.00 .....".
                    StringBuilder message = new StringBuilder();

                    foreach (var item in elementLinescans)
                    {
                        message.Append(item.Label + " ");

                        var values = item.GetDataValues();

                        for (int i = 0; i < values.Length && i < 10; i++)
                        {
                            message.Append(values[i].ToString("0.00", System.Globalization.CultureInfo.CurrentCulture) + " ");
                        }

                        message.Append(".....\n");
                    }

                    // A modal box is shown for each in-progress report that arrives while linescan
                    // results exist.
                    System.Windows.MessageBox.Show(message.ToString());
                }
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

        public IReadOnlyList<IEdMapImage> ElementMaps
        {
            get => elementMaps;
            set
            {
                // Reassigning the same list returns early, so the images still in use are not
                // disposed.
                if (elementMaps == value)
                {
                    return;
                }

                var previousMaps = elementMaps;
                // Every previous image is disposed before the reference is replaced. Setting null
                // therefore releases the last results.
                previousMaps?.ToList().ForEach(i => i.Dispose());

                elementMaps = value;

                RaisePropertyChanged(nameof(ElementMaps));
            }
        }

        private void PerformAutoId(IEdMapAcquisitionData mapData)
        {
            try
            {
                // Identifies elements in the acquisition's spectrum using the shared auto ID
                // settings.
                var identifiedElements = spectrumProcessing.IdentifyElements(mapData.EdSpectrum, autoIdSettings);

                // Identified elements on the map are replaced only when at least one element was
                // found. An empty result leaves the existing ones untouched.
                if (identifiedElements.Any())
                {
                    mapData.EdMap.ClearIdentifiedElements();
                    mapData.EdMap.SetIdentifiedElements(identifiedElements, true);

                    // Peak labels are refreshed after the map's identified elements are set, with
                    // null passed as the second argument.
                    spectrumProcessing.UpdatePeakLabels(mapData.EdSpectrum, null);
                }
            }
            catch(Exception e)
            {
                System.Windows.MessageBox.Show(e.Message, "Error processing spectrum");
            }
        }

        private void PerformAutoId(IEdLinescanAcquisitionData lineData)
        {
            try
            {
                var identifiedElements = spectrumProcessing.IdentifyElements(lineData.EdSpectrum, autoIdSettings);

                if (identifiedElements.Any())
                {
                    lineData.EdLine.ClearIdentifiedElements();
                    lineData.EdLine.SetIdentifiedElements(identifiedElements, true);

                    spectrumProcessing.UpdatePeakLabels(lineData.EdSpectrum, null);
                }
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message, "Error processing spectrum");
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // The null-conditional calls allow cancelling when only one kind of processing, or
            // none, has been started.
            MapProcessor?.CancelProcessing();
            LineProcessor?.CancelProcessing();
        }

        private void WindowIntegral_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing until a map experiment has started and supplied its data.
            if (mapData != null)
            {
                StartWindowIntegralProcessing(mapData);
            }
        }

        private void WindowIntegralLinescan_Click(object sender, RoutedEventArgs e)
        {
            if (lineData != null)
            {
                StartWindowIntegralProcessing(lineData);
            }
        }

        private void FLS_Click(object sender, RoutedEventArgs e)
        {
            if (mapData != null)
            {
                StartFLSProcessing(mapData);
            }
        }

        private void FLSLinescan_Click(object sender, RoutedEventArgs e)
        {
            if (lineData != null)
            {
                StartFLSProcessing(lineData);
            }
        }

        private void LinescanButton_Click(object sender, RoutedEventArgs e)
        {
            // A new linescan server and settings object are created and subscribed on each click.
            // They are separate from the map controller built in the constructor.
            var acquire = AcquireFactory.CreateEdLinescanServer();
            acquire.ExperimentStarted += EdLinescanAcquisitionController_ExperimentStarted;
            acquire.ExperimentFinished += EdLinescanAcquisitionController_ExperimentFinished;
            var settings = AcquireFactory.CreateEdLinescanSettings();

            // The line is created in centre-and-angle mode from the fixed values given here.
            settings.ScanSettings.CreateLinescanRegion(0.182654402102497, 0.162943495400788, 0.680683311432326, 0.844940867279895, 500, 0.1, LineDefinitionMode.FromCentreAndAngle);

            // Each automatic setting is switched off next to the explicit value it pairs with:
            // energy range 20, process time 4 and 1024 channels.
            settings.EdSettings.AutoEnergyRange = false;
            settings.EdSettings.EnergyRange = 20;
            settings.EdSettings.AutoProcessTime = false;
            settings.EdSettings.ProcessTime = 4;
            settings.EdSettings.AutoNumberOfChannels = false;
            settings.EdSettings.NumberOfChannels = 1024;

            // Unlike the map path, the linescan uses process-time mode with a 0.1 second integral
            // acquisition and a single frame.
            settings.EdSettings.TimeMode = EdTimeMode.ProcessTime;
            settings.EdSettings.AcquisitionMode = EdAcquireMode.Integral;
            settings.EdSettings.AcquisitionTime = TimeSpan.FromSeconds(0.1);
            settings.ScanSettings.FrameCount = 1; 


            acquire.StartAcquisition(settings);
        }

        private void EdLinescanAcquisitionController_ExperimentFinished(object sender, AcquisitionFinishedEventArgs<IEdLinescanAcquisitionData> e)
        {
            // Reports the finished line's label. The linescan data used for processing is kept
            // from the started event.
            MessageBox.Show("Finished: " + e.Value.EdLine.Label);
        }

        private void EdLinescanAcquisitionController_ExperimentStarted(object sender, AcquisitionStartedEventArgs<IEdLinescanAcquisitionData> e)
        {
            MessageBox.Show("Started: " + e.Value.EdLine.Label);
            // Stored so that the linescan FLS and window-integral buttons can process this
            // experiment's data.
            lineData = e.Value;
        }
    }
}
