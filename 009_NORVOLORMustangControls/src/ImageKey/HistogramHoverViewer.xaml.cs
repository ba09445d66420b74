/*
 * Plots the histogram of a map image layer in a hover legend and lets the user export the plotted
 * points. Initialize stores the x range, the color-scale type and the source layer. On Loaded, the
 * control subscribes to the layer's throttled HistogramDataChanged event and also populates the
 * plot once right away; Unloaded releases the subscription. PopulateHistogram turns the bins into
 * points, finds the tallest bin inside the x range and posts both to the UI thread. The click
 * handlers write the points as CSV or TSV to a file, or as CSV to the clipboard, and publish
 * failures as notifications.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;

using NORVOLOR.Mustang.Common;
using NORVOLOR.Mustang.Controls.ExportImage;
using NORVOLOR.Mustang.Controls.Properties;
using NORVOLOR.Mustang.Controls.Utilities;
using NORVOLOR.Mustang.Data.Image.EbsdMap;
using NORVOLOR.Mustang.EBSD.Common;
using NORVOLOR.Mustang.Notification.Interfaces;
using NORVOLOR.Mustang.ReactiveExtensions;
using NORVOLOR.Mustang.Utilities;

namespace NORVOLOR.Mustang.Controls.ImageKey
{
    /// <summary>
    /// Interaction logic for HistogramHoverViewer.xaml
    /// </summary>
    public partial class HistogramHoverViewer : UserControl, IHoverViewer
    {
        // Notification IDs
        private const int NotificationSenderId = 113;

        /// <summary>
        /// Per-failure message IDs sent with NotificationSenderId, so receivers can tell a
        /// file-save failure from a clipboard failure.
        /// </summary>
        private const int SaveToCsvTsvFileFailedId = 1;
        private const int CopyToClipboardFailedId = 2;

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(nameof(Title), typeof(string), typeof(HistogramHoverViewer));

        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register(nameof(Data), typeof(EnumerableDataSource<Point>), typeof(HistogramHoverViewer));

        public static readonly DependencyProperty XAxisMinProperty =
            DependencyProperty.Register(nameof(XAxisMin), typeof(double), typeof(HistogramHoverViewer));

        public static readonly DependencyProperty XAxisMaxProperty =
            DependencyProperty.Register(nameof(XAxisMax), typeof(double), typeof(HistogramHoverViewer));

        public static readonly DependencyProperty YAxisMinProperty =
            DependencyProperty.Register(nameof(YAxisMin), typeof(double), typeof(HistogramHoverViewer));

        public static readonly DependencyProperty YAxisMaxProperty =
            DependencyProperty.Register(nameof(YAxisMax), typeof(double), typeof(HistogramHoverViewer));

        public static readonly DependencyProperty DisplayColorScaleTypeProperty =
            DependencyProperty.Register(nameof(DisplayColorScaleType), typeof(DisplayColorScaleType), typeof(HistogramHoverViewer));

        /// <summary>
        /// Source layer captured in Initialize; its RawHistogramData is read again on every
        /// repopulation, so later data changes are picked up.
        /// </summary>
        private IMapImageWithHistogram? mapImageWithHistogram;
        /// <summary>
        /// Plain-field copies of the x range that PopulateHistogram filters against. Dependency
        /// property getters are tied to the UI thread, while PopulateHistogram is also reached from
        /// the event subscription.
        /// </summary>
        private double xAxisMin;
        private double xAxisMax;
        /// <summary>
        /// The active event subscription. At most one exists, because subscribing disposes any
        /// previous one first, and Unloaded disposes it.
        /// </summary>
        private IDisposable? histogramDataSubscription;

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public EnumerableDataSource<Point> Data
        {
            get => (EnumerableDataSource<Point>)GetValue(DataProperty);
            set => SetValue(DataProperty, value);
        }

        public double XAxisMin
        {
            get => (double)GetValue(XAxisMinProperty);
            set => SetValue(XAxisMinProperty, value);
        }

        public double XAxisMax
        {
            get => (double)GetValue(XAxisMaxProperty);
            set => SetValue(XAxisMaxProperty, value);
        }

        public double YAxisMin
        {
            get => (double)GetValue(YAxisMinProperty);
            set => SetValue(YAxisMinProperty, value);
        }

        public double YAxisMax
        {
            get => (double)GetValue(YAxisMaxProperty);
            set => SetValue(YAxisMaxProperty, value);
        }

        public DisplayColorScaleType DisplayColorScaleType
        {
            get => (DisplayColorScaleType)GetValue(DisplayColorScaleTypeProperty);
            set => SetValue(DisplayColorScaleTypeProperty, value);
        }

        public HistogramHoverViewer()
        {
            InitializeComponent();
            DataContext = this;

            // Subscribing waits for Loaded and is released on Unloaded, so a viewer removed from
            // the tree stops listening to the layer; loading again resubscribes.
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        public void Initialize(object hoverData)
        {
            // Any other hover data type is ignored. Initialize has to run before the control
            // loads, because OnLoaded subscribes only when a layer has been stored.
            if (hoverData is HistogramHoverData histogramHoverData)
            {
                Title = histogramHoverData.Title;
                xAxisMin = histogramHoverData.XAxisMin;
                XAxisMin = xAxisMin;
                xAxisMax = histogramHoverData.XAxisMax;
                XAxisMax = xAxisMax;
                // YAxisMax is later replaced by the tallest in-range bin when PopulateHistogram's
                // dispatched update runs.
                YAxisMin = 0;
                YAxisMax = 0; // If this is not 0 then the y axis don't show the actual run-time calculated end points.
                DisplayColorScaleType = histogramHoverData.DisplayColorScaleType;
                mapImageWithHistogram = histogramHoverData.MapImageWithHistogram;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Detached again in OnUnloaded; OnLayoutUpdated then runs after every layout pass of
            // the histogram.
            histogram.LayoutUpdated += OnLayoutUpdated;
        }

        private void OnLayoutUpdated(object? sender, EventArgs e)
        {
            if (histogram != null)
            {
                if (histogram.Graph is DataGraph dataGraph)
                {
                    // Note: Adjusting the display color scale key via its coordinate offsets. In general it works quite nicely. However, there are rare cases
                    //       where this is off just a small amount. This is probably due to the histogram not being done with rendering and updating. The
                    //       color scale key is overlayed as a check, but shouldn't be an issue if things are synced. This check passes most of the time,
                    //       so this is not of a high concern.
                    displayColorScaleKey.StartOffset = dataGraph.LeftPanel.ActualWidth;
                    // The key spans from the end of the left axis panel to the right edge of the
                    // plot area. For example, a 40-pixel left panel and a 300-pixel central grid
                    // give offsets of 40 and 340.
                    displayColorScaleKey.EndOffset = dataGraph.LeftPanel.ActualWidth + dataGraph.CentralGrid.ActualWidth;
                }
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Without a layer from Initialize, nothing is subscribed or plotted and Data stays
            // unset.
            if (mapImageWithHistogram != null)
            {
                SubscribeToImageWithHistogramEvents(mapImageWithHistogram);

                // Workaround: the histogram from ImageKey is not always loading in the ExpandedLegend. There appear to be one or more race conditions present in the
                // combination of data flow, data editing, change notification, etc.. This is one possible failure due to bad timing.
                PopulateHistogram();
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (histogram != null)
            {
                histogram.LayoutUpdated -= OnLayoutUpdated;
            }

            UnsubscribeFromHistogramDataEvents();
        }

        private void SubscribeToImageWithHistogramEvents(IMapImageWithHistogram currentMapImageLayer)
        {
            // Dropping any earlier subscription first keeps a repeated Loaded from leaving two
            // handlers attached to the layer.
            UnsubscribeFromHistogramDataEvents();

            if (currentMapImageLayer != null)
            {
                // The event passes through ThrottleResponsive with a 250 ms window before
                // repopulating. Disposing the returned subscription detaches the handler through
                // the remove lambda.
                histogramDataSubscription = Observable
                    .FromEventPattern(eh => currentMapImageLayer.HistogramDataChanged += eh, eh => currentMapImageLayer.HistogramDataChanged -= eh)
                    .ThrottleResponsive(TimeSpan.FromMilliseconds(250))
                    .Subscribe(OnHistogramDataChanged);
            }
        }

        private void UnsubscribeFromHistogramDataEvents()
        {
            if (histogramDataSubscription != null)
            {
                histogramDataSubscription.Dispose();
                // Nulled so that repeated calls, such as a second Unloaded, do nothing.
                histogramDataSubscription = null;
            }
        }

        private void OnHistogramDataChanged(EventPattern<object> ep)
        {
            PopulateHistogram();
        }

        private void PopulateHistogram()
        {
            // Stays 0 when there is no layer, no histogram data or no bin inside the x range, and
            // YAxisMax is then set to 0.
            double maximumValueFoundInBinsWithinThresholds = 0.0;

            var points = Enumerable.Empty<Point>();

            if (mapImageWithHistogram != null)
            {
                var histogramData = mapImageWithHistogram.RawHistogramData;

                if (histogramData != null)
                {
                    double binWidth = histogramData.BinWidth;

                    // Materialised once, because both the points query and the range filter
                    // enumerate the bins.
                    var bins = histogramData?.Bins.ToList();

                    if (bins != null)
                    {
                        // Each bin becomes a point at x = index × BinWidth. With BinWidth 0.5, the
                        // bins [3, 7, 2] give (0, 3), (0.5, 7) and (1, 2); the query is lazy and
                        // re-reads the list when it is enumerated.
                        points = bins.Select((binValue, binIndex) => new Point(binIndex * binWidth, binValue));

                        var binsInRange = bins.Where((binValue, binIndex) =>
                                                     {
                                                         double binX = binIndex * binWidth;

                                                         // Inclusive on both ends. With the same bins and an
                                                         // x range of 0.5 to 1, the bins at 0.5 and 1 qualify
                                                         // and the maximum is 7.
                                                         return (binX >= xAxisMin) && (binX <= xAxisMax);
                                                     }).ToList();

                        if (binsInRange.Count > 0)
                        {
                            maximumValueFoundInBinsWithinThresholds = binsInRange.Max();
                        }
                    }
                }
            }

            // A new data source is built on every call, even from an empty sequence, so the plot
            // is cleared rather than keeping stale bins.
            var dataSource = new EnumerableDataSource<Point>(points);
            if (dataSource != null)
            {
                // Maps each Point's X and Y directly onto the plot axes.
                dataSource.SetXMapping(p => p.X);
                dataSource.SetYMapping(p => p.Y);
            }

            // Data and YAxisMax are dependency properties owned by the UI thread, so they are set
            // through the Dispatcher. BeginInvoke queues the update, which runs after this method
            // has returned.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Update the histogram with the new points
                Data = dataSource!;

                YAxisMax = maximumValueFoundInBinsWithinThresholds;
            }));
        }

        private void ExportDataSaveAs_Click(object sender, RoutedEventArgs e)
        {
            // Nothing to export until PopulateHistogram has assigned a data source.
            if (Data == null)
            {
                return;
            }

            // Filter order matters: GetSelectedFilter maps the dialog's 1-based
            // SelectedFileTypeIndex back into this list, so 1 means CSV and 2 means TSV. The
            // default file name is the title with invalid characters replaced.
            var settings = new FileDialogSettings
            {
                Title = Properties.Resources.ExportImageHistogramDataTitle,
                Filters =
                {
                    new FileDialogFilter(Properties.Resources.CsvFileFilterName, "csv"),
                    new FileDialogFilter(Properties.Resources.TsvFileFilterName, "tsv")
                },
                DefaultFileName = RemoveInvalidFileNameCharacters(Title),
                DefaultExtension = "csv",
                OverwritePrompt = true
            };

            var results = DialogUtilities.ShowSaveFileDialog(settings);
            if (results.Success && !string.IsNullOrWhiteSpace(results.FileName))
            {
                var filter = GetSelectedFilter(settings.Filters, results.SelectedFileTypeIndex);

                try
                {
                    // The using block closes the file even when writing throws, before a catch
                    // block publishes the notification.
                    using (var writer = new StreamWriter(results.FileName))
                    {
                        OutputRawData(GetDelimterFromSelectedFilter(filter), writer);
                    }
                }
                catch (UnauthorizedAccessException ex)
                {
                    // Access denied gets its own message. All save failures share
                    // SaveToCsvTsvFileFailedId and differ only in text.
                    using (var pub = new NotificationPublisher())
                    {
                        var ds = DisplayString.Format(() => Properties.Resources.ExportFailedAccessDenied);
                        pub.SendNotification(new NotificationDataPublished(
                                                 NotificationSenderId,
                                                 SaveToCsvTsvFileFailedId,
                                                 ds,
                                                 String.Format(System.Globalization.CultureInfo.InvariantCulture, "Export failed due to unauthorized access at the save location: {0}", ex.Message),
                                                 Severity.Error));
                    }
                }
                catch (Exception ex)
                {
                    // Other exceptions are split into disk-full and generic failures. Each
                    // publishes a user-facing resource string together with an invariant-culture
                    // detail message.
                    if (FileSystemHelper.IsDiskFullError(ex))
                    {
                        using (var pub = new NotificationPublisher())
                        {
                            var ds = DisplayString.Format(() => Properties.Resources.ExportFailedInsufficientDiskSpace);
                            pub.SendNotification(new NotificationDataPublished(
                                                     NotificationSenderId,
                                                     SaveToCsvTsvFileFailedId,
                                                     ds,
                                                     String.Format(System.Globalization.CultureInfo.InvariantCulture, "Export failed due to insufficient disk space at the save location: {0}", ex.Message),
                                                     Severity.Error));
                        }
                    }
                    else
                    {
                        using (var pub = new NotificationPublisher())
                        {
                            var ds = DisplayString.Format(() => Properties.Resources.ExportFailed);
                            pub.SendNotification(new NotificationDataPublished(
                                                     NotificationSenderId,
                                                     SaveToCsvTsvFileFailedId,
                                                     ds,
                                                     String.Format(System.Globalization.CultureInfo.InvariantCulture, "Export failed: {0}", ex.Message),
                                                     Severity.Error));
                        }
                    }
                }
            }
        }

        private void ExportDataCopy_Click(object sender, RoutedEventArgs e)
        {
            if (Data == null)
            {
                return;
            }

            byte[]? bytes = null;

            try
            {
                using (var stream = new MemoryStream())
                {
                    // The final argument leaves the MemoryStream open after the writer is
                    // disposed; 512 is the writer's buffer size.
                    using (var writer = new StreamWriter(stream, Encoding.UTF8, 512, true))
                    {
                        OutputRawData(",", writer);

                        // Flushing before ToArray is required, or text still held in the writer's
                        // buffer would be missing from the bytes.
                        writer.Flush();
                        bytes = stream.ToArray();
                    }
                }

                // The bytes are decoded back into a single string for the clipboard.
                using (var stream = new MemoryStream(bytes))
                {
                    using (var reader = new StreamReader(stream, Encoding.UTF8, false, 512, true))
                    {
                        // The clipboard always receives comma-separated text, whatever delimiter
                        // the file export would use.
                        ClipboardHelper.TrySetText(reader.ReadToEnd(), TextDataFormat.CommaSeparatedValue);
                    }
                }
            }
            catch (Exception ex)
            {
                using (var pub = new NotificationPublisher())
                {
                    var ds = DisplayString.Format(() => Properties.Resources.ExportFailed);
                    pub.SendNotification(new NotificationDataPublished(
                                             NotificationSenderId,
                                             CopyToClipboardFailedId,
                                             ds,
                                             String.Format(System.Globalization.CultureInfo.InvariantCulture, "Export failed: {0}", ex.Message),
                                             Severity.Error));
                }
            }
        }

        private static string RemoveInvalidFileNameCharacters(string inputString)
        {
            // Null input throws ArgumentNullException before any replacement is made.
            if (inputString == null)
            {
                throw new ArgumentNullException(nameof(inputString));
            }

            string result = inputString;

            // Replace invalid characters with spaces.
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                // Each invalid character becomes a space, so the length is kept. For example, the
                // title "A/B" becomes "A B".
                result = result.Replace(c, ' ');
            }

            return result;
        }

        /// <summary>
        /// Provides the selected filter object from a filter array given the selected filter index.
        /// </summary>
        /// <remarks>
        /// These filters are zero based when defined in code but are normally 1-based (when XAMLized). This means that
        /// selectedFilterIndex is normally one greater than the index of the currently selected filter.
        /// </remarks>
        /// <param name="selectedFilterIndex">1-based index</param>
        /// <exception cref="ArgumentException">Thrown when the selected filter index is not valid.</exception>
        private static FileDialogFilter GetSelectedFilter(IList<FileDialogFilter> filters, int selectedFilterIndex)
        {
            // With the two filters built in ExportDataSaveAs_Click, the valid indices are 1 and 2;
            // both 0 and 3 throw.
            if (selectedFilterIndex <= 0)
            {
                throw new ArgumentException("The filter index must be greater than 0.", nameof(selectedFilterIndex));
            }

            if (selectedFilterIndex > filters.Count)
            {
                throw new ArgumentException("The filter index must be less than or equal to the number of filters.", nameof(selectedFilterIndex));
            }

            return filters[selectedFilterIndex - 1];
        }

        private static string GetDelimterFromSelectedFilter(FileDialogFilter selectedFilter)
        {
            // Matches the exact extension string stored in the filter, so only "csv" and "tsv" are
            // accepted and anything else throws.
            switch (selectedFilter.FileExtensions)
            {
                case "csv":
                    return ",";

                case "tsv":
                    return "\t";

                default:
                    throw new InvalidOperationException($"{nameof(GetDelimterFromSelectedFilter)} does not support the supplied filter.");
            }
        }

        /// <summary>
        /// Writes one line per plotted point: X, the delimiter, then Y, in invariant culture so
        /// decimals always use a period. For example, the point (0.5, 7) with a tab delimiter gives
        /// "0.5", a tab and "7". The values come from Data, which holds what is plotted rather than
        /// the layer's raw bins.
        /// </summary>
        private void OutputRawData(string delimiter, TextWriter writer)
        {
            // The Data property is being serialized to the file. That is, the X/Y pairs are being output along with delimiters and newlines.
            foreach (var pt in Data.Data)
            {
                writer.Write(pt.X.ToString(System.Globalization.CultureInfo.InvariantCulture));
                writer.Write(delimiter);

                writer.Write(pt.Y.ToString(System.Globalization.CultureInfo.InvariantCulture));

                writer.WriteLine();
            }
        }

        /// <summary>
        /// Returns whether or not the viewer or a child viewer supports ExportImage.
        /// </summary>
        public bool SupportsExport => false;

        /// <summary>
        /// Returns the ExportImageView of this viewer or a child viewer.
        /// </summary>
        public ExportImageView? ExportImageView => null;
    }
}
