using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using Microsoft.Research.DynamicDataDisplay.PointMarkers;
using Control = System.Windows.Controls.Control;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// Control representing a graph.
    /// </summary>
    public class LineChart : Control
    {
        /// <summary>
        /// This guards mainGraph's children and the markerPointsGraph field. It is per instance, so
        /// separate charts do not block each other.
        /// </summary>
        private readonly object syncLock = new object();
        private DataGraph mainGraph;
        private MarkerPointsGraph markerPointsGraph;

        /// <inheritdoc/>
        static LineChart()
        {
            var type = typeof(LineChart);
            // This makes the theme style keyed by the LineChart type supply the template, and that
            // template holds PART_Chart.
            DefaultStyleKeyProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(type));
            // Static field initializers run before this body, so ReportBrush already exists here.
            // Freezing it makes the one shared instance read-only, which lets every LineChart and
            // thread use it.
            ReportBrush.Freeze();
        }

        /// <inheritdoc/>
        public override void OnApplyTemplate()
        {
            // The template part may be missing or of another type. In that case mainGraph is null,
            // and marker and line updates are skipped.
            mainGraph = GetTemplateChild("PART_Chart") as DataGraph;
            base.OnApplyTemplate();
            UpdateLineGraph();
            UpdateMarkerPoints();
        }

        #region Item source

        /// <summary>
        /// The collection data of the line graph.
        /// </summary>
        public IEnumerable<Point> PointData
        {
            get => (IEnumerable<Point>) GetValue(PointDataProperty);
            set => SetValue(PointDataProperty, value);
        }

        /// <summary>
        /// Dependency property definition for <see cref="PointData"/>.
        /// </summary>
        public static readonly DependencyProperty PointDataProperty =
            DependencyProperty.Register("PointData", typeof(IEnumerable<Point>), typeof(LineChart),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnPointDataChanged));

        /// <summary>
        /// Updated the graph and marker points to match the signal.
        /// </summary>
        /// <param name="d">The DependencyObject (LineChart) on which the dependency property changed.</param>
        /// <param name="e">The depedency property changed event argument.</param>
        private static void OnPointDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is LineChart lineChart)
            {
                // Each update takes syncLock on its own. The view is refitted first, then the
                // markers are rebuilt from the same PointData.
                lineChart.UpdateLineGraph();
                lineChart.UpdateMarkerPoints();
            }
        }
        #endregion Item source

        #region Axis title
        /// <summary>
        /// Gets or sets the horizontal axis title e.g "Time (s)".
        /// </summary>
        public string AxisTitleHorizontal
        {
            get => (string) GetValue(AxisTitleHorizontalProperty);
            set => SetValue(AxisTitleHorizontalProperty, value);
        }

        /// <summary>
        /// Gets or sets the vertical axis title e.g. "Speed (km/h)".
        /// </summary>
        public string AxisTitleVertical
        {
            get => (string) GetValue(AxisTitleVerticalProperty);
            set => SetValue(AxisTitleVerticalProperty, value);
        }

        /// <summary>
        /// Dependency property for <see cref="AxisTitleHorizontal"/>.
        /// </summary>
        public static readonly DependencyProperty AxisTitleHorizontalProperty =
            DependencyProperty.Register("AxisTitleHorizontal", typeof(string), typeof(LineChart), new PropertyMetadata(null));

        /// <summary>
        /// Dependency property for <see cref="AxisTitleVertical"/>.
        /// </summary>
        public static readonly DependencyProperty AxisTitleVerticalProperty =
            DependencyProperty.Register("AxisTitleVertical", typeof(string), typeof(LineChart), new PropertyMetadata(null));
        #endregion Axis title

        #region Axis Bounds
        /// <summary>
        /// The minimum value for the x-axis.
        /// </summary>
        public double XAxisMin
        {
            get => (double) GetValue(XAxisMinProperty);
            set => SetValue(XAxisMinProperty, value);
        }

        /// <summary>
        /// The maximum value for the x-axis.
        /// </summary>
        public double XAxisMax
        {
            get => (double)GetValue(XAxisMaxProperty);
            set => SetValue(XAxisMaxProperty, value);
        }

        /// <summary>
        /// The minimum value for the y-axis.
        /// </summary>
        public double YAxisMin
        {
            get => (double)GetValue(YAxisMinProperty);
            set => SetValue(YAxisMinProperty, value);
        }

        /// <summary>
        /// The maximum value for the y-axis.
        /// </summary>
        public double YAxisMax
        {
            get => (double)GetValue(YAxisMaxProperty);
            set => SetValue(YAxisMaxProperty, value);
        }

        /// <summary>
        /// Dependency property for <see cref="XAxisMin"/>.
        /// </summary>
        public static readonly DependencyProperty XAxisMinProperty =
            DependencyProperty.Register("XAxisMin", typeof(double), typeof(LineChart),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Dependency property for <see cref="XAxisMax"/>.
        /// </summary>
        public static readonly DependencyProperty XAxisMaxProperty =
            DependencyProperty.Register("XAxisMax", typeof(double), typeof(LineChart),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Dependency property for <see cref="YAxisMin" />.
        /// </summary>
        public static readonly DependencyProperty YAxisMinProperty =
            DependencyProperty.Register("YAxisMin", typeof(double), typeof(LineChart),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Dependency property for <see cref="YAxisMax" />.
        /// </summary>
        public static readonly DependencyProperty YAxisMaxProperty =
            DependencyProperty.Register("YAxisMax", typeof(double), typeof(LineChart),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        #endregion Axis Bounds

        #region Colouring and scaling
        /// <summary>
        /// Gets or sets the color of the Line in the graph.
        /// </summary>
        public Color LineStroke
        {
            get => (Color) GetValue(LineStrokeProperty);
            set => SetValue(LineStrokeProperty, value);
        }

        /// <summary>
        /// Gets or sets the thickness of the line in the graph.
        /// </summary>
        public double LineThickness
        {
            get => (double) GetValue(LineThicknessProperty);
            set => SetValue(LineThicknessProperty, value);
        }

        /// <summary>
        /// The pen used for the graph line.
        /// </summary>
        public Pen LinePen
        {
            get => (Pen)GetValue(LinePenProperty);
            set => SetValue(LinePenProperty, value);
        }

        /// <summary>
        /// Gets or sets the color of the Axis Ticks.
        /// </summary>
        public Color AxisTicksStroke
        {
            get => (Color) GetValue(AxisTicksStrokeProperty);
            set => SetValue(AxisTicksStrokeProperty, value);
        }

        /// <summary>
        /// Gets or sets the color of the Axis Text.
        /// </summary>
        public Color AxisTextStroke
        {
            get => (Color) GetValue(AxisTextStrokeProperty);
            set => SetValue(AxisTextStrokeProperty, value);
        }

        /// <summary>
        /// Gets or sets the color of the Grid Lines that draw from the ticks.
        /// </summary>
        public Color GridLinesStroke
        {
            get => (Color) GetValue(GridLinesStrokeProperty);
            set => SetValue(GridLinesStrokeProperty, value);
        }

        /// <summary>
        /// Dependency property for <see cref="LineStroke"/>.
        /// </summary>
        public static readonly DependencyProperty LineStrokeProperty =
            DependencyProperty.Register("LineStroke", typeof(Color), typeof(LineChart),
                new PropertyMetadata(Colors.Black, OnLineStrokePropertyChanged));

        /// <summary>
        /// Dependency property for <see cref="LineThickness"/>.
        /// </summary>
        public static readonly DependencyProperty LineThicknessProperty =
            DependencyProperty.Register("LineThickness", typeof(double), typeof(LineChart),
                new FrameworkPropertyMetadata(0.0, OnLineThicknessPropertyChanged));

        /// <summary>
        /// Dependency property for <see cref="LinePen"/>.
        /// </summary>
        public static readonly DependencyProperty LinePenProperty =
          DependencyProperty.Register("LinePen", typeof(Pen), typeof(LineChart),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Dependency property for <see cref="AxisTicksStroke"/>.
        /// </summary>
        public static readonly DependencyProperty AxisTicksStrokeProperty =
            DependencyProperty.Register("AxisTicksStroke", typeof(Color), typeof(LineChart), new PropertyMetadata());

        /// <summary>
        /// Dependency property for <see cref="AxisTextStroke"/>.
        /// </summary>
        public static readonly DependencyProperty AxisTextStrokeProperty =
            DependencyProperty.Register("AxisTextStroke", typeof(Color), typeof(LineChart), new PropertyMetadata());

        /// <summary>
        /// Dependency property for <see cref="GridLinesStroke"/>.
        /// </summary>
        public static readonly DependencyProperty GridLinesStrokeProperty =
            DependencyProperty.Register("GridLinesStroke", typeof(Color), typeof(LineChart), new PropertyMetadata());

        /// <summary>
        /// Updated the graph thickness.
        /// </summary>
        /// <param name="d">The DependencyObject (LineChart) on which the dependency property changed.</param>
        /// <param name="e">The depedency property changed event argument.</param>
        private static void OnLineThicknessPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is LineChart lineChart)
            {
                // The thickness handler reads the colour from the property, while the stroke
                // handler takes it from e.NewValue. Both rebuild the whole pen from colour and
                // thickness together.
                var newColour = lineChart.LineStroke;
                SetLinePen(lineChart, newColour, lineChart.LineThickness);
            }
        }

        /// <summary>
        /// Updated the graph colour.
        /// </summary>
        /// <param name="d">The DependencyObject (LineChart) on which the dependency property changed.</param>
        /// <param name="e">The depedency property changed event argument.</param>
        private static void OnLineStrokePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is LineChart lineChart)
            {
                var newColour = (Color)e.NewValue;
                SetLinePen(lineChart, newColour, lineChart.LineThickness);
            }
        }

        /// <summary>
        /// Sets the colour and thickness of the line pen.
        /// </summary>
        /// <param name="lineChart">The LineChart to update.</param>
        /// <param name="colour">The new colour to apply.</param>
        /// <param name="thickness">The new thickness to apply.</param>
        private static void SetLinePen(LineChart lineChart, Color colour, double thickness)
        {
            var linePenBrush = new SolidColorBrush(colour);
            // A frozen brush cannot be modified afterwards. A new Pen is assigned on every change,
            // so LinePen always gets a new value and AffectsRender triggers a redraw.
            linePenBrush.Freeze();
            lineChart.LinePen = new Pen(linePenBrush, thickness);
        }
        #endregion Colouring and scaling

        #region Marker points
        /// <summary>
        /// Whether to show point markers or not.
        /// </summary>
        public bool ShowPointMarkers
        {
            get => (bool) GetValue(ShowPointMarkersProperty);
            set => SetValue(ShowPointMarkersProperty, value);
        }

        /// <summary>
        /// Gets or sets the shape.
        /// </summary>
        public Geometry MarkerPointShape
        {
            get => (Geometry) GetValue(MarkerPointShapeProperty);
            set => SetValue(MarkerPointShapeProperty, value);
        }

        /// <summary>
        /// Gets or sets the color.
        /// </summary>
        public Brush MarkerPointBrush
        {
            get => (Brush) GetValue(MarkerPointBrushProperty);
            set => SetValue(MarkerPointBrushProperty, value);
        }

        /// <summary>
        /// Gets or sets the pens.
        /// </summary>
        public Pen MarkerPointPen
        {
            get => (Pen) GetValue(MarkerPointPenProperty);
            set => SetValue(MarkerPointPenProperty, value);
        }

        /// <summary>
        /// Dependency property for <see cref="ShowPointMarkers"/>.
        /// </summary>
        public static readonly DependencyProperty ShowPointMarkersProperty =
            DependencyProperty.Register("ShowPointMarkers", typeof(bool), typeof (LineChart), 
                new FrameworkPropertyMetadata(false, OnPointMarkerPropertyChanged));

        /// <summary>
        /// Dependency property for <see cref="MarkerPointShape"/>.
        /// </summary>
        public static readonly DependencyProperty MarkerPointShapeProperty =
            DependencyProperty.Register("MarkerPointShape", typeof(Geometry), typeof(LineChart),  
                new FrameworkPropertyMetadata(null, OnPointMarkerPropertyChanged));

        /// <summary>
        /// Dependency property for <see cref="MarkerPointBrush"/>.
        /// </summary>
        public static readonly DependencyProperty MarkerPointBrushProperty =
            DependencyProperty.Register("MarkerPointBrush", typeof(Brush), typeof(LineChart), 
                new FrameworkPropertyMetadata(null, OnPointMarkerPropertyChanged));

        /// <summary>
        /// Dependency property for <see cref="MarkerPointPen"/>.
        /// </summary>
        public static readonly DependencyProperty MarkerPointPenProperty =
            DependencyProperty.Register("MarkerPointPen", typeof(Pen), typeof(LineChart),
                new FrameworkPropertyMetadata(null, OnPointMarkerPropertyChanged));

        /// <summary>
        /// Update the marker points when they should be displayed/updated.
        /// </summary>
        /// <param name="d">The DependencyObject (LineChart) on which the dependency property changed.</param>
        /// <param name="e">The depedency property changed event argument.</param>
        private static void OnPointMarkerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is LineChart lineChart)
            {
                lineChart.UpdateMarkerPoints();
            }
        }
        #endregion Marker points

        #region Scale to content bounds
        /// <summary>
        /// Gets or sets a value indicating whether the ContentBounds is used to provide the maximum and minimum values to a graph by default.
        /// </summary>
        public bool ScalesToContentBoundsByDefault
        {
            get => (bool) GetValue(ScalesToContentBoundsByDefaultProperty);
            set => SetValue(ScalesToContentBoundsByDefaultProperty, value);
        }

        /// <summary>
        /// Dependency property for <see cref="ScalesToContentBoundsByDefaultProperty"/>.
        /// </summary>
        public static readonly DependencyProperty ScalesToContentBoundsByDefaultProperty =
            DependencyProperty.Register("ScalesToContentBoundsByDefault", typeof(bool), typeof(LineChart), new PropertyMetadata(false));
        #endregion Scale to content bounds

        #region IsReport
        /// <summary>
        /// Gets or sets a value indicating whether the element is viewed in a report.
        /// </summary>
        public bool IsReportElement
        {
            get => (bool) GetValue(IsReportElementProperty);
            set => SetValue(IsReportElementProperty, value);
        }

        private static readonly Color ReportStroke = Colors.Black;
        /// <summary>
        /// This is one brush shared by all instances. It is frozen in the static constructor before
        /// any chart can use it.
        /// </summary>
        private static readonly SolidColorBrush ReportBrush = new SolidColorBrush(ReportStroke);

        /// <summary>
        /// Dependency property for <see cref="IsReportElement"/>.
        /// </summary>
        public static readonly DependencyProperty IsReportElementProperty = DependencyProperty.Register("IsReportElement",
            typeof(bool), typeof(LineChart), new PropertyMetadata(false, OnIsReportElementChanged));

        private static void OnIsReportElementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is LineChart lineChart)
            {
                // Only the change to true is handled here. Setting the property back to false
                // leaves the colours as they are.
                var isReportValue = (bool) e.NewValue;
                if (isReportValue)
                {
                    // Setting these as local values replaces any one-way binding or style value
                    // they had. Each change of LineStroke also rebuilds LinePen through
                    // OnLineStrokePropertyChanged, and setting MarkerPointBrush re-runs
                    // UpdateMarkerPoints.
                    lineChart.LineStroke = ReportStroke;
                    lineChart.AxisTextStroke = ReportStroke;
                    lineChart.AxisTicksStroke = ReportStroke;
                    lineChart.MarkerPointBrush = ReportBrush;
                    if (lineChart.MarkerPointPen != null)
                    {
                        // The pen may be frozen, so a copy with the report brush replaces it.
                        // Setting MarkerPointPen re-runs UpdateMarkerPoints.
                        var reportPen = lineChart.MarkerPointPen.Clone();
                        reportPen.Brush = ReportBrush;
                        lineChart.MarkerPointPen = reportPen;
                    }
                }
            }
        }
        #endregion IsReport

        #region Marker points functions
        /// <summary>
        /// Creates the marker points graph and add to the children of the line graph.
        /// </summary>
        /// <param name="markerPointsDataSource">The data source for the marker points.</param>
        private void CreateMarkerPoints(EnumerableDataSource<Point> markerPointsDataSource)
        {
            // The lock is the same one UpdateMarkerPoints already holds when it calls this method.
            // Monitor locks are re-entrant, so the nested lock, and the one in ClearMarkerPoints,
            // do not deadlock.
            lock (syncLock)
            {
                // Any existing marker layer is cleared so that only one MarkerPointsGraph is
                // attached at a time.
                if (markerPointsGraph != null)
                {
                    ClearMarkerPoints();
                }

                markerPointsGraph = new MarkerPointsGraph(markerPointsDataSource)
                                    {
                                        ZIndex = 1,
                                        Marker = new GeometricPointMarker(MarkerPointShape, MarkerPointBrush, MarkerPointPen),
                                    };

                mainGraph.Children.Add(markerPointsGraph);
            }
        }

        /// <summary>
        /// Clears the marker points from the graph.
        /// </summary>
        private void ClearMarkerPoints()
        {
            lock (syncLock)
            {
                // Child additions still waiting to be executed are flushed first, so a marker
                // graph that is only queued is removed as well and does not appear after the
                // clear.
                mainGraph.ExecuteWaitingChildrenAdditions();
                // This removes every MarkerPointsGraph child of the graph, not only the one held
                // in markerPointsGraph, so at most one marker layer is left behind.
                mainGraph.Children.RemoveAll<MarkerPointsGraph>();
                markerPointsGraph = null;
            }
        }

        /// <summary>
        /// Updates the marker points on the line graph.
        /// </summary>
        private void UpdateMarkerPoints()
        {
            lock (syncLock)
            {
                // Until a template with PART_Chart is applied, mainGraph is null and both update
                // methods do nothing.
                if (mainGraph != null)
                {
                    var data = PointData;
                    // Any() starts enumerating the sequence, and building the data source
                    // enumerates it again. A lazy sequence is therefore evaluated more than once.
                    if (data != null && data.Any())
                    {
                        if (ShowPointMarkers)
                        {
                            // A new data source is built on every update, so the markers always
                            // follow the current PointData.
                            var dataSource = EnumerablePointDataSourceConverter.GetStandardXYMappingDataSource(data);
                            if (markerPointsGraph == null)
                            {
                                CreateMarkerPoints(dataSource);
                            }
                            else
                            {
                                // The marker is rebuilt from the current shape, brush and pen, and
                                // the data is swapped.
                                markerPointsGraph.Marker = new GeometricPointMarker(MarkerPointShape, MarkerPointBrush, MarkerPointPen);
                                markerPointsGraph.DataSource = dataSource;
                            }
                        }
                        else
                        {
                            if (markerPointsGraph != null)
                            {
                                ClearMarkerPoints();
                            }
                        }
                    }
                    else
                    {
                        // Null or empty data removes the markers whatever ShowPointMarkers says.
                        // ClearMarkerPoints is harmless when there is no marker graph.
                        ClearMarkerPoints();
                    }
                }
            }
        }
        #endregion Marker points functions

        #region Main graph functions
        /// <summary>
        /// Updates the bounds of the line graph and how it scales to these bounds.
        /// </summary>
        private void UpdateLineGraph()
        {
            lock (syncLock)
            {
                if (mainGraph != null)
                {
                    var data = PointData;
                    // The view is refitted only while ScalesToContentBoundsByDefault is true. That
                    // property has no change callback, so switching it takes effect on the next
                    // PointData change.
                    if (data != null && data.Any() && ScalesToContentBoundsByDefault)
                    {
                        // The content bounds must be set before FitToView, because FitToView fits
                        // the viewport to them.
                        var lineBounds = BoundsHelper.GetViewportBounds(data, mainGraph.DataTransform);
                        Viewport2D.SetContentBounds(mainGraph, lineBounds);
                        mainGraph.Viewport.FitToView();
                    }
                }
            }
        }
        #endregion Main graph function

        #region Bitmap render and saving

        /// <summary>
        /// Renders the bitmap source of the graph.
        /// </summary>
        /// <param name="withBackground">Should the graph be rendered with its background.</param>
        /// <returns>A bitmap source of the graph.</returns>
        public BitmapSource RenderBitmapSource(bool withBackground)
        {
            // Parent must be a UIElement or null, because any other type makes this cast throw.
            var controlParent = (UIElement)Parent;
            var graphControlSize = new Rect(RenderSize);
            var topLeft = graphControlSize.TopLeft;
            var bottomRight = graphControlSize.BottomRight;
            // If control has a parent, translate bounds to parent. Ensures correct positioning on screenshot.
            if (controlParent != null)
            {
                // Both corners are moved into the parent's coordinates. For example, a 300 x 200
                // control placed at (20, 40) in its parent gives a rectangle of (20, 40, 300,
                // 200).
                topLeft = TranslatePoint(topLeft, controlParent);
                bottomRight = TranslatePoint(bottomRight, controlParent);
            }

            var rect = new Rect(topLeft, bottomRight);
            // The casts truncate towards zero. For example, X = 10.7 and Width = 200.9 become 10
            // and 200, so fractional edges are dropped.
            var int32Rect = new Int32Rect((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
            return GraphScreenshotHelper.CreateScreenshot(this, int32Rect, withBackground);
        }

        /// <summary>
        /// Saves the graph to an image to a selected image format.
        /// </summary>
        /// <param name="fileName">The name of the saved file.</param>
        /// <param name="imageFormat">The image format of the file.</param>
        /// <param name="saveChartWithBackground">Should the screenshot be taken including the background.</param>
        public void SaveAsCommand(string fileName, ExportImage.ExportFormat imageFormat, bool saveChartWithBackground)
        {
            // A null or empty name returns without rendering or writing anything.
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }

            // The bitmap is rendered before the file is opened, so a failed render leaves any
            // existing file untouched.
            var renderBitmapSource = RenderBitmapSource(saveChartWithBackground);
            // FileMode.Create overwrites an existing file of the same name.
            using (var fileStream = new FileStream(fileName, FileMode.Create))
            {
                BitmapEncoder encoder = null;
                switch (imageFormat)
                {
                    case ExportImage.ExportFormat.bmp:
                        encoder = new BmpBitmapEncoder();
                        break;
                    case ExportImage.ExportFormat.jpeg:
                        encoder = new JpegBitmapEncoder();
                        break;
                    case ExportImage.ExportFormat.png:
                        encoder = new PngBitmapEncoder();
                        break;
                }

                encoder.Frames.Add(BitmapFrame.Create(renderBitmapSource));
                encoder.Save(fileStream);
            }
        }
        #endregion Bitmap render and saving
    }
}
