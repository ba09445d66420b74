using System;
using System.Windows;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.PointMarkers;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.Common;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Collections.ObjectModel;
using NORVOLOR.Mustang.Collections;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// Modification of the DynamicDataDisplay scatter graph to display and select data on a scatter graph.
    /// </summary>
    public class ScatterGraph : DataGraph
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="ScatterGraph" /> class.
        /// </summary>
        public ScatterGraph()
        {
            // This is the generic menu available in all dynamic data graphs.
            // Remove it so that it can be customised for our own purposes
            Children.Remove(DefaultContextMenu);
            Children.Remove(KeyboardNavigation);
            Children.Remove(MouseNavigation);

            // Replaces the removed default mouse navigation; its DataSelectionEvent is the only
            // source of point selections, subscribed in OnLoaded.
            mouseNav = new SelectionMouseNavigation();
            Children.Add(mouseNav);

            // The graph point marker collection
            markerPointGraphs = new Dictionary<Guid, SelectableMarkerPointsGraph>();
            // Titles must exist before any title property callback, which dereferences them
            // without a null check.
            SetUpAxisTitles();
        }
        #endregion

        private readonly object syncLock = new object();

        /// <summary>
        /// Orders layers by Id for rendering; see OnPlotPointsChanged.
        /// </summary>
        private static IComparable ScatterPointRenderOrderSelector(ScatterPlotDataLayer p)
        {
            return p.Id;
        }

        #region Properties
        /// <summary>
        /// The points that are currently selected 
        /// </summary>
        public static readonly DependencyProperty SelectedPointsProperty = DependencyProperty.Register("SelectedPoints", typeof(ILockingObservableCollection<ScatterPlotAxesValue>), typeof(ScatterGraph),
            new PropertyMetadata(null, OnSelectedPointsPropertyChanged));

        /// <summary>
        /// Gets or sets the points that are selected.
        /// </summary>
        /// <value>
        /// The selected data points.
        /// </value>
        public ILockingObservableCollection<ScatterPlotAxesValue> SelectedPoints
        {
            get { return (ILockingObservableCollection<ScatterPlotAxesValue>)GetValue(SelectedPointsProperty); }
            set { SetValue(SelectedPointsProperty, value); }
        }

        private static void OnSelectedPointsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            var chart = d as ScatterGraph;
            // Clears the selection on every layer if the new value isn't the expected collection
            // type.
            chart?.RefreshSelectedPoints(args.NewValue as ILockingObservableCollection<ScatterPlotAxesValue>);
        }

        /// <summary>
        /// Selection Command.
        /// </summary>
        /// <remarks>
        /// Returns a payload which the consumer should use to update the markers which are currently in 
        /// the property SelectedPoints/
        /// </remarks>
        public static readonly DependencyProperty SelectionCommandProperty = DependencyProperty.Register("SelectionCommand", typeof(ICommand), typeof(ScatterGraph),
            new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the selection command.
        /// </summary>
        /// <value>
        /// The selection command.
        /// </value>
        public ICommand SelectionCommand
        {
            get { return (ICommand)GetValue(SelectionCommandProperty); }
            set { SetValue(SelectionCommandProperty, value); }
        }

        /// <summary>
        /// The data points to plot on the graph.
        /// </summary>
        public static readonly DependencyProperty PlotPointsProperty = DependencyProperty.Register("PlotPoints", typeof(ObservableCollection<ScatterPlotDataLayer>), typeof(ScatterGraph),
            new PropertyMetadata(null, OnPlotPointsProperty));

        /// <summary>
        /// Gets or sets the points to plot on this scatter graph.
        /// </summary>
        /// <value>
        /// The observable collection of points.
        /// </value>
        /// <remarks>
        /// Setting this property causes the graph to immediately refresh its points.
        /// </remarks>
        public ObservableCollection<ScatterPlotDataLayer> PlotPoints
        {
            get { return (ObservableCollection<ScatterPlotDataLayer>)GetValue(PlotPointsProperty); }
            set { SetValue(PlotPointsProperty, value); }
        }



        /// <summary>
        /// Handles changes to the <see cref="PlotPoints"/> dependency property.
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance.</param>
        private static void OnPlotPointsProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ScatterGraph sGraph = d as ScatterGraph;
            sGraph?.OnPlotPointsChanged();

        }



        /// <summary>
        /// The horizontal axis title
        /// </summary>
        public static readonly DependencyProperty AxisTitleHorizontalProperty = DependencyProperty.Register("AxisTitleHorizontal", typeof(string), typeof(ScatterGraph),
            new PropertyMetadata("X Axis", OnAxisTitleHorizontalProperty));

        /// <summary>
        /// Gets or sets the horizontal axis title text.
        /// </summary>
        /// <value>
        /// The title text.
        /// </value>
        public string AxisTitleHorizontal
        {
            get { return (string)GetValue(AxisTitleHorizontalProperty); }
            set { SetValue(AxisTitleHorizontalProperty, value); }
        }

        /// <summary>
        /// Handles changes to the <see cref="AxisTitleHorizontalProperty"/> dependency property.
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance.</param>
        private static void OnAxisTitleHorizontalProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ScatterGraph sGraph = d as ScatterGraph;
            sGraph?.OnAxisTitleHorizontalChanged();
        }

        /// <summary>
        /// The vertical axis title
        /// </summary>
        public static readonly DependencyProperty AxisTitleVerticalProperty = DependencyProperty.Register("AxisTitleVertical", typeof(string), typeof(ScatterGraph),
            new PropertyMetadata("Y Axis", OnAxisTitleVerticalProperty));
        /// <summary>
        /// Gets or sets the vertical axis title text.
        /// </summary>
        /// <value>
        /// The title text.
        /// </value>
        public string AxisTitleVertical
        {
            get { return (string)GetValue(AxisTitleVerticalProperty); }
            set { SetValue(AxisTitleVerticalProperty, value); }
        }

        /// <summary>
        /// Handles changes to the <see cref="AxisTitleVerticalProperty"/> dependency property.
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance.</param>
        private static void OnAxisTitleVerticalProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ScatterGraph sGraph = d as ScatterGraph;
            sGraph?.OnAxisTitleVerticalChanged();
        }

        /// <summary>
        /// The colour of the axis titles (vertical and horizontal)
        /// </summary>
        public static readonly DependencyProperty AxisTitleColourProperty = DependencyProperty.Register("AxisTitleColour", typeof(Color), typeof(ScatterGraph),
            new PropertyMetadata(Colors.White, OnAxisTitleColourProperty));
        /// <summary>
        /// Gets or sets the colour of the axis titles.
        /// </summary>
        /// <value>
        /// The axis title colour.
        /// </value>
        public Color AxisTitleColour
        {
            get { return (Color)GetValue(AxisTitleColourProperty); }
            set { SetValue(AxisTitleColourProperty, value); }
        }

        /// <summary>
        /// Handles changes to the <see cref="AxisTitleColourProperty"/> dependency property.
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance.</param>
        private static void OnAxisTitleColourProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ScatterGraph sGraph = d as ScatterGraph;
            if (sGraph == null)
                return;
            // The default White does not raise this callback; SetUpAxisTitles applies it at
            // construction.
            sGraph.OnAxisTitleColourChanged();
        }

        /// <summary>
        /// Whether or not to scale the horizontal and vertical axes equally. If this is true the graph will apply zoom to both
        /// axes when you draw a rectangle.
        /// <para>
        /// Default: false.
        /// </para>
        /// </summary>
        public static readonly DependencyProperty AxesScaleEquallyProperty = DependencyProperty.Register("AxesScaleEqually", typeof(bool), typeof(ScatterGraph),
            new PropertyMetadata(false, OnGiveAxesSameScalePropertyChanged));

        /// <summary>
        /// Gets a value indicating whether the axes of this scatter graph are equal.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the axes are scaled equally; otherwise, <c>false</c>.
        /// </value>
        public bool AxesScaleEqually
        {
            get { return (bool)GetValue(AxesScaleEquallyProperty); }
            set { SetValue(AxesScaleEquallyProperty, value); }
        }

        /// <summary>
        /// Whether or not to flip the horizontal axes values (i.e. X).
        /// </summary>
        public static readonly DependencyProperty FlipHorizontalAxisProperty = DependencyProperty.Register("FlipHorizontalAxis", typeof(bool), typeof(ScatterGraph),
            new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets a value indicating whether to flip the horizontal axis.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the horizontal axis is flipped; otherwise, <c>false</c>.
        /// </value>
        public bool FlipHorizontalAxis
        {
            get { return (bool)GetValue(FlipHorizontalAxisProperty); }
            set { SetValue(FlipHorizontalAxisProperty, value); }
        }

        /// <summary>
        /// Whether or not to flip the vertical axes values (i.e. Y).
        /// </summary>
        public static readonly DependencyProperty FlipVerticalAxisProperty = DependencyProperty.Register("FlipVerticalAxis", typeof(bool), typeof(ScatterGraph),
            new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets a value indicating whether to flip the vertical axis.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the vertical axis is flipped; otherwise, <c>false</c>.
        /// </value>
        public bool FlipVerticalAxis
        {
            get { return (bool)GetValue(FlipVerticalAxisProperty); }
            set { SetValue(FlipVerticalAxisProperty, value); }
        }

        /// <summary>
        /// Used to store the graph state such as zoom location.
        /// </summary>
        public static readonly DependencyProperty ZoomSettingsProperty = DependencyProperty.Register("ZoomSettings", typeof(ScatterPlotZoomSettings), typeof(ScatterGraph),
            new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the zoom settings of this graph.
        /// </summary>
        /// <value>
        /// The zoom settings.
        /// </value>
        public ScatterPlotZoomSettings ZoomSettings
        {
            get { return (ScatterPlotZoomSettings)GetValue(ZoomSettingsProperty); }
            set { SetValue(ZoomSettingsProperty, value); }
        }

        /// <summary>
        /// Whether or not this graph should expose itself as a reportable element.
        /// </summary>
        public static readonly DependencyProperty IsReportingElementProperty = DependencyProperty.Register("IsReportingElement", typeof(bool), typeof(ScatterGraph),
            new PropertyMetadata(false));
        // This property forms the target for databinding that allows Microsoft Report Viewer (MRV) access to the graph as an element on a 
        // dynamic report (template).
        /// <summary>
        /// Gets a value indicating whether this graph is a reporting element.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is a reporting element; otherwise, <c>false</c>.
        /// </value>
        public bool IsReportingElement { get { return (bool)GetValue(IsReportingElementProperty); } set { SetValue(IsReportingElementProperty, value); } }

        /// <summary>
        /// Whether or not to make it possible to select points in this graph.
        /// </summary>
        public static readonly DependencyProperty IsSelectionEnabledProperty = DependencyProperty.Register("IsSelectionEnabled", typeof(bool), typeof(ScatterGraph),
            new PropertyMetadata(false, OnIsSelectionEnabledPropertyChanged));


        /// <summary>
        /// Gets or sets a value indicating whether selection of points is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if selection is enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsSelectionEnabled
        {
            get { return (bool)GetValue(IsSelectionEnabledProperty); }
            set { SetValue(IsSelectionEnabledProperty, value); }
        }

        private static void OnIsSelectionEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ScatterGraph sGraph = d as ScatterGraph;
            if (sGraph == null)
                return;
            sGraph.OnIsSelectionEnabledChanged();
        }

        private void OnIsSelectionEnabledChanged()
        {
            // Holds the lock so the layer dictionary isn't rebuilt while flags are applied.
            lock (syncLock)
            {
                foreach (var marker in markerPointGraphs.Values.OfType<SelectableMarkerPointsGraph>())
                {
                    CustomEnumerableDataSource<ScatterPlotAxesValue> dataSource = marker.DataSource as CustomEnumerableDataSource<ScatterPlotAxesValue>;

                    if (dataSource != null)
                    {
                        // Only layers backed by CustomEnumerableDataSource receive the flag; other
                        // data sources are skipped.
                        dataSource.IsSelectionEnabled = IsSelectionEnabled;
                    }
                }
            }
        }

        /// <summary>
        /// The <see cref="System.Windows.Media.Pen"/> used to generate the visual selection marker on the underlying graph's PointsGraphBase.
        /// </summary>
        public static readonly DependencyProperty SelectionMarkerPenProperty = DependencyProperty.Register("SelectionMarkerPen", typeof(Pen), typeof(ScatterGraph),
            new PropertyMetadata(null, OnSelectionMarkerPenPropertyChanged));
        /// <summary>
        /// Gets or sets the pen to be used by the selection marker on the <see cref="System.Windows.Media.Pen"/> .
        /// </summary>
        /// <value>
        /// The selection marker pen.
        /// </value>
        public Pen SelectionMarkerPen
        {
            get { return (Pen)GetValue(SelectionMarkerPenProperty); }
            set { SetValue(SelectionMarkerPenProperty, value); }
        }

        private static void OnSelectionMarkerPenPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ScatterGraph sGraph = d as ScatterGraph;
            sGraph?.RefreshSelectionMarkerPen(e.NewValue as Pen);
        }

        /// <summary>
        /// The <see cref="System.Windows.Media.Geometry"/> used to generate the visual selection marker on the underlying graph's PointsGraphBase.
        /// </summary>
        public static readonly DependencyProperty SelectionGeometryProperty = DependencyProperty.Register("SelectionGeometry", typeof(Geometry), typeof(ScatterGraph),
            new PropertyMetadata(null, OnSelectionGeometryPropertyChanged));
        /// <summary>
        /// Gets or sets the geometry of the selection marker.
        /// </summary>
        /// <value>
        /// The selection geometry.
        /// </value>
        public Geometry SelectionGeometry
        {
            get { return (Geometry)GetValue(SelectionGeometryProperty); }
            set { SetValue(SelectionGeometryProperty, value); }
        }

        /// <summary>
        /// The <see cref="MarkerPointsGraphMergingMode"/> to be used when combining the <see cref="PointCollection"/>'s of child 
        /// maker point graphs. Only markers on graphs with the same <see cref="MarkerPointsGraphMergingMode"/> will have their points combined when
        /// rendering.
        /// </summary>
        public static readonly DependencyProperty MergingModeProperty = DependencyProperty.Register("MergingMode", typeof(MarkerPointsGraphMergingMode), typeof(ScatterGraph),
            new PropertyMetadata(MarkerPointsGraphMergingMode.None));
        /// <summary>
        /// Gets or sets the base point markers merging mode. It controls how underlying point markers will be merged on this graph.
        /// </summary>
        /// <value>
        /// The merging mode.
        /// </value>
        public MarkerPointsGraphMergingMode MergingMode
        {
            get { return (MarkerPointsGraphMergingMode)GetValue(MergingModeProperty); }
            set { SetValue(MergingModeProperty, value); }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Resets the scales of this scatter graph to the default zoom view.
        /// </summary>
        public override void ResetScales()
        {
            // Clears the persisted bounds and ZoomSettings before FitToView, so fitting is based
            // on the data rather than on the last saved zoom.
            ClearPersistedZoomRectangle();
            FitToView();
        }

        /// <summary>
        /// Called when the <see cref="PlotPoints"/> property has been set or changed.
        /// <para>
        /// This method causes the graph to compute and plot the points immediately.
        /// </para>
        /// </summary>
        private void OnPlotPointsChanged()
        {
            lock (syncLock)
            {

                // Deallocate existing child graphs and their point markers
                if (markerPointGraphs != null)
                {
                    // Child graphs leave Children before ClearDataLayers clears the dictionary,
                    // which the loop relies on to find them.
                    foreach (var markerPoint in markerPointGraphs)
                    {
                        Children.Remove(markerPoint.Value);
                        var datasource = markerPoint.Value.DataSource as CustomEnumerableDataSource<ScatterPlotAxesValue>;
                        datasource.Dispose();
                    }
                }

                // Runs even when PlotPoints is null, so setting null empties the graph.
                ClearDataLayers();

                // Set the new collection of data points
                if (PlotPoints != null)
                {
                    // Seeds are chosen so that the first real value always replaces them in
                    // Math.Max and Math.Min.
                    Point maximumXY = new Point(double.MinValue, double.MinValue);
                    Point minimumXY = new Point(double.MaxValue, double.MaxValue);

                    // Sort the layers before rendering using the Id
                    foreach (var dataLayer in PlotPoints.OrderBy(ScatterPointRenderOrderSelector))
                    {
                        // Create a new marker point graph
                        var graph = new SelectableMarkerPointsGraph
                        {
                            // Set the shape to match the supplied geometry
                            Marker = new GeometricPointMarker(dataLayer.Geometry, dataLayer.PlotColour, null),

                            // Marker for when this point is selected
                            SelectionMarker = new GeometricPointMarker(SelectionGeometry, Brushes.Transparent, SelectionMarkerPen),
                            AxisScaleEqually = AxesScaleEqually,
                            MergingMode = MergingMode,
                            SetCalculatedContentBounds = true
                        };

                        // Dictionary.Add throws on a duplicate key, so two layers with the same Id
                        // fail here.
                        markerPointGraphs.Add(dataLayer.Id, graph);

                        // Add the graph to this collection of child graphs 
                        Children.Add(graph);

                        // Create the the concrete data source for these marker points
                        var dataSource = new CustomEnumerableDataSource<ScatterPlotAxesValue>(dataLayer.PlotValues, value => value.ToPoint(), Dispatcher)
                        {
                            SelectedData = SelectedPoints,
                            IsSelectionEnabled = this.IsSelectionEnabled
                        };

                        // make the points graph use the new enumerable
                        graph.DataSource = dataSource;

                        maximumXY = CalculateMaxXY(maximumXY, dataSource);
                        minimumXY = CalculateMinXY(minimumXY, dataSource);
                    }

                    FlipAxisCheck(maximumXY, minimumXY);

                    ScatterPlotZoomSettings zoomSettings = ZoomSettings;
                    // Persisted zoom is applied only on the first PlotPoints change after loading.
                    // Every later change resets to fit the data, until OnUnloaded clears
                    // hasBeenRendered.
                    if (zoomSettings == null || zoomSettings.ZoomRectangle.IsEmpty || hasBeenRendered)
                    {
                        ResetScales();
                    }
                    else
                    {
                        // Markers get the persisted bounds before the viewport is asked for the
                        // same rectangle, so the bounds they compute agree with the requested
                        // view.
                        ApplyPersistedZoomRectangle(zoomSettings.ZoomRectangle);
                        Viewport.RequestedVisible = zoomSettings.ZoomRectangle.ToDataRect();
                    }
                    hasBeenRendered = true;
                }
            }
        }

        /// <summary>
        /// Calculates the maximum x and y coordinates of these values.
        /// </summary>
        /// <param name="dataSource">The data source containing the points to examine.</param>
        /// <returns></returns>
        private Point CalculateMaxXY(Point maxXYOld, EnumerableDataSource<ScatterPlotAxesValue> dataSource)
        {
            var maxXOld = maxXYOld.X;
            var maxYOld = maxXYOld.Y;

            // Extents are gathered only when a flip is requested, because only FlipAxisCheck uses
            // them. Otherwise the incoming point is returned unchanged.
            if (this.FlipHorizontalAxis || FlipVerticalAxis)
            {

                var points = dataSource.GetPoints();

                // Skips empty layers, since Max throws on an empty sequence.
                if (points.Any())
                {
                    var maxX = points.Max(x => x.X);
                    var maxY = points.Max(y => y.Y);

                    maxXOld = Math.Max(maxXYOld.X, maxX);
                    maxYOld = Math.Max(maxXYOld.Y, maxY);
                }
            }

            return new Point(maxXOld, maxYOld);
        }

        /// <summary>
        /// Calculates the minimum x and y coordinates of these values.
        /// </summary>
        /// <param name="dataSource">The data source containing the points to examine.</param>
        /// <returns></returns>
        private Point CalculateMinXY(Point minXYOld, EnumerableDataSource<ScatterPlotAxesValue> dataSource)
        {
            var minXOld = minXYOld.X;
            var minYOld = minXYOld.Y;

            if (this.FlipHorizontalAxis || FlipVerticalAxis)
            {
                var points = dataSource.GetPoints();

                if (points.Any())
                {
                    var minX = points.Min(x => x.X);
                    var minY = points.Min(y => y.Y);

                    minXOld = Math.Min(minXYOld.X, minX);
                    minYOld = Math.Min(minXYOld.Y, minY);
                }
            }

            return new Point(minXOld, minYOld);
        }

        /// <summary>
        /// Flips the axis if required.
        /// </summary>
        private void FlipAxisCheck(Point maxXY, Point minXY)
        {
            // These functions are the no-op functions for the axes
            // i.e. we're not flipping them
            Func<double, double> convertToX = t => t;
            Func<double, double> convertFromX = t => t;
            Func<double, double> convertToY = t => t;
            Func<double, double> convertFromY = t => t;

            // Flipping needs a non-zero extent on both axes. When no flip is requested,
            // CalculateMaxXY and CalculateMinXY leave the seeds at MinValue and MaxValue, so this
            // test fails and no flip is set up.
            if (maxXY.X > minXY.X && maxXY.Y > minXY.Y)
            {
                // Reverse the Horizontal Axis
                if (FlipHorizontalAxis)
                {
                    // Mirrors t about the midpoint of the data range. With min 2 and max 10, 3
                    // maps to 9 and 10 maps to 2. The mapping is its own inverse, which is why
                    // convertFromX uses the same formula.
                    convertToX = t => maxXY.X + minXY.X - t;
                    convertFromX = f => maxXY.X + minXY.X - f;
                    hasBeenFlipped = true;
                }

                // Reverse the Vertical Axis
                if (FlipVerticalAxis)
                {
                    convertToY = t => maxXY.Y + minXY.Y - t;
                    convertFromY = f => maxXY.Y + minXY.Y - f;
                    hasBeenFlipped = true;
                }
            }

            // hasBeenFlipped is never reset. Once a flip has happened, every later call assigns a
            // DataTransform, including one built only from the identity functions.
            if (hasBeenFlipped)
            {
                // Set up the data transform for the X and Y scale
                Func<Point, Point> convertTo = d => new Point(convertToX(d.X), convertToY(d.Y));
                Func<Point, Point> convertFrom = v => new Point(convertFromX(v.X), convertFromY(v.Y));
                // The transform is applied to the whole graph, so all layers share one flip.
                this.DataTransform = new LambdaDataTransform(convertTo, convertFrom);
            }
        }

        /// <summary>
        /// Sets the horizontal axis title.
        /// </summary>
        private void OnAxisTitleHorizontalChanged()
        {
            // Default values do not raise the change callback, so SetUpAxisTitles also applies
            // the initial content.
            axisTitleHorizontal.Content = AxisTitleHorizontal;
        }

        /// <summary>
        /// Sets the vertical axis title.
        /// </summary>
        private void OnAxisTitleVerticalChanged()
        {
            axisTitleVertical.Content = AxisTitleVertical;
        }

        /// <summary>
        /// Change the colour of all the axis titles.
        /// </summary>
        private void OnAxisTitleColourChanged()
        {
            // One brush is shared by both titles.
            Brush brush = new SolidColorBrush(AxisTitleColour);
            axisTitleVertical.Foreground = brush;
            axisTitleHorizontal.Foreground = brush;
        }

        private void SetUpAxisTitles()
        {
            axisTitleHorizontal = new HorizontalAxisTitle();
            axisTitleVertical = new VerticalAxisTitle();

            Children.Add(axisTitleHorizontal);
            Children.Add(axisTitleVertical);

            OnAxisTitleHorizontalChanged();
            OnAxisTitleVerticalChanged();
            OnAxisTitleColourChanged();

        }

        private void ExecuteSelectionCommand(SelectedDataPayload payload)
        {
            ICommand selectionCommand = SelectionCommand;
            // The command runs only when it is bound and accepts this payload; otherwise the
            // selection is dropped.
            if (selectionCommand != null && selectionCommand.CanExecute(payload))
            {
                selectionCommand.Execute(payload);
            }
        }

        private void OnMouseDataSelectionEvent(DataSelectionEventArgs e)
        {
            // With selection disabled, mouse selections are ignored entirely and no command is
            // raised.
            if (!IsSelectionEnabled)
            {
                return;
            }

            var xRange = e.ScreenXSelectionRange;   // The horizontal (SCREEN) range that has been selected
            var yRange = e.ScreenYSelectionRange;   // The vertical (SCREEN) range that has been selected

            var dataInSelectionRange = new List<ScatterPlotAxesValue>();

            // Filter the data 
            lock (syncLock)
            {
                foreach (KeyValuePair<Guid, SelectableMarkerPointsGraph> markerPoint in markerPointGraphs)
                {
                    var dataSource = markerPoint.Value.DataSource as CustomEnumerableDataSource<ScatterPlotAxesValue>;
                    if (dataSource != null)
                    {
                        // Make a local list to enumerate against
                        var screenPositions = dataSource.ScreenPositions.ToList();

                        // Assumes every layer marker is a GeometricPointMarker, as
                        // OnPlotPointsChanged creates it.
                        var markerGeometry = markerPoint.Value.Marker as GeometricPointMarker;
                        // Widens the selection by half the marker size, so a marker that partly
                        // overlaps the rectangle still counts. For a marker 8 wide, the range
                        // grows by 4 on each side.
                        double selectionRadiusHorizontal = markerGeometry.Geometry.Bounds.Width * (1.0 / 2.0);
                        double selectionRadiusVertical = markerGeometry.Geometry.Bounds.Height * (1.0 / 2.0);

                        //Since the scatter data is sorted (<ScatterDataSource.sort>), we'll be able to benefit from these optimizations
                        screenPositions.SkipWhile(p => p.ScreenPosition.X < xRange.Min - selectionRadiusHorizontal)
                                              .Where(p => p.ScreenPosition.X <= xRange.Max + selectionRadiusHorizontal &&
                                                          p.ScreenPosition.Y >= yRange.Min - selectionRadiusVertical &&
                                                          p.ScreenPosition.Y <= yRange.Max + selectionRadiusVertical)
                                              .ForEach(p => dataInSelectionRange.Add(p.DataPoint));
                    }
                }
            }

            // The payload is sent even when no point matched, together with the multi-select and
            // deselect flags from the mouse gesture.
            ExecuteSelectionCommand(new SelectedDataPayload(dataInSelectionRange, e.IsMultiSelecting, e.IsDeselecting));
        }



        private void RefreshSelectionGeometry(Geometry geometry)
        {
            // A null geometry leaves the existing selection markers as they are.
            if (geometry != null)
            {
                lock (syncLock)
                {
                    this.SelectionGeometry = geometry;

                    foreach (var marker in markerPointGraphs.Values.OfType<SelectableMarkerPointsGraph>())
                    {
                        var selectionMarker = marker.SelectionMarker;
                        if (selectionMarker != null)
                        {
                            // A new marker is built instead of changing the existing one; fill and
                            // pen are kept and only the geometry changes.
                            marker.SelectionMarker = new GeometricPointMarker(geometry, selectionMarker.Fill, selectionMarker.Pen);
                        }
                    }
                }
            }
        }

        private static void OnSelectionGeometryPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ScatterGraph sGraph = d as ScatterGraph;
            sGraph?.RefreshSelectionGeometry(e.NewValue as Geometry);
        }

        private void RefreshSelectionMarkerPen(Pen newPen)
        {
            lock (syncLock)
            {
                this.SelectionMarkerPen = newPen;
                foreach (var marker in markerPointGraphs.Values.OfType<SelectableMarkerPointsGraph>())
                {
                    var selectionMarker = marker.SelectionMarker;

                    if (selectionMarker != null)
                    {
                        // Keeps each marker's geometry and fill and replaces only the pen. A null
                        // pen is passed on as is.
                        marker.SelectionMarker = new GeometricPointMarker(selectionMarker.Geometry, selectionMarker.Fill, newPen);
                    }
                }
            }
        }

        private void RefreshSelectedPoints(ILockingObservableCollection<ScatterPlotAxesValue> selectedPlotPoints)
        {
            lock (syncLock)
            {
                // Assigning the value the property already holds raises no new change callback, so
                // this does not recurse. The same applies to the setters in the other Refresh
                // methods.
                this.SelectedPoints = selectedPlotPoints;
                foreach (KeyValuePair<Guid, SelectableMarkerPointsGraph> markerPoint in markerPointGraphs)
                {
                    var dataSource = markerPoint.Value.DataSource as CustomEnumerableDataSource<ScatterPlotAxesValue>;
                    if (dataSource != null)
                    {
                        // Every layer shares one selected-points collection.
                        dataSource.SelectedData = SelectedPoints;
                    }
                }
            }
        }

        private static void OnGiveAxesSameScalePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ScatterGraph sGraph = d as ScatterGraph;
            sGraph?.RefreshAxesSameScale((bool)e.NewValue);
        }

        private void RefreshAxesSameScale(bool giveAxesSameScale)
        {
            lock (syncLock)
            {
                this.AxesScaleEqually = giveAxesSameScale;
                foreach (var marker in markerPointGraphs.Values.OfType<SelectableMarkerPointsGraph>())
                {
                    // Already-created layers pick up the new setting. New layers read
                    // AxesScaleEqually when OnPlotPointsChanged creates them.
                    marker.AxisScaleEqually = giveAxesSameScale;
                }
            }
        }

        private void ApplyPersistedZoomRectangle(System.Windows.Rect zoomRectangle)
        {
            lock (syncLock)
            {
                foreach (var marker in markerPointGraphs.Values.OfType<SelectableMarkerPointsGraph>())
                {
                    marker.PersistedContentBounds = zoomRectangle.ToDataRect();
                }
            }
        }

        private void ClearPersistedZoomRectangle()
        {
            ScatterPlotZoomSettings zoomSettings = ZoomSettings;
            if (zoomSettings != null)
            {
                // ZoomSettings is cleared so a later OnPlotPointsChanged won't reapply the old
                // rectangle.
                zoomSettings.ZoomRectangle = Rect.Empty;
            }

            ApplyPersistedZoomRectangle(Rect.Empty);
        }

        private void OnScatterGraphPreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Check if we're panning the graph
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Dragging with the left button pans. Clearing the persisted bounds lets the
                // markers compute bounds for the new view.
                InvalidateZoomSettings();
            }
        }

        private void OnScatterGraphPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // We've got a new zoom region (we use mouse wheel zoom) so save the zoom state
            InvalidateZoomSettings();
        }

        private void InvalidateZoomSettings()
        {
            lock (syncLock)
            {
                // Doing this will allow the new scale to be calculated 
                foreach (var marker in markerPointGraphs.Values.OfType<SelectableMarkerPointsGraph>())
                {
                    // Empty bounds mean markers no longer hold a fixed region.
                    marker.PersistedContentBounds = DataRect.Empty;
                }
            }
        }

        private void OnViewportPropertyChanged(object sender, ExtendedPropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Visible")
            {
                ScatterPlotZoomSettings settings = ZoomSettings;
                if (settings != null)
                {
                    // Stores the current visible region as the zoom rectangle, so the zoom
                    // survives when this view is shown again.
                    settings.ZoomRectangle = Viewport.Visible.ToRect();
                }
            }
        }

        /// <summary>
        /// Disposes the data sources of all child marker point graphs and removes the graphs.
        /// </summary>
        private void ClearDataLayers()
        {
            lock (syncLock)
            {
                foreach (KeyValuePair<Guid, SelectableMarkerPointsGraph> markerPoint in markerPointGraphs)
                {
                    var dataSource = markerPoint.Value.DataSource as CustomEnumerableDataSource<ScatterPlotAxesValue>;
                    if (dataSource != null)
                    {
                        dataSource.Dispose();
                    }
                }

                markerPointGraphs.Clear();
                // Removes every MarkerPointsGraph child, not just those listed in
                // markerPointGraphs.
                Children.RemoveAll<MarkerPointsGraph>();
            }
        }
        #endregion

        /// <summary>
        /// Called when we are added to the visual tree, hooks up mouse events for point selection.
        /// </summary>
        protected override void OnLoaded()
        {
            base.OnLoaded();

            // These handlers are added on each load and removed in OnUnloaded, so loads and
            // unloads must stay paired.
            PreviewMouseMove += this.OnScatterGraphPreviewMouseMove;
            PreviewMouseWheel += this.OnScatterGraphPreviewMouseWheel;

            // The guard keeps repeated Loaded events from adding a second subscription. OnUnloaded
            // disposes it and sets it back to null.
            if (this.mouseSelectionSubscription == null)
            {
                // ObserveOn(Dispatcher) runs the handler on the UI thread, where it reads
                // dependency properties such as IsSelectionEnabled and SelectionCommand.
                mouseSelectionSubscription = Observable.FromEventPattern<DataSelectionEventArgs>(
                        handler => mouseNav.DataSelectionEvent += handler,
                        handler => mouseNav.DataSelectionEvent -= handler)
                    .ObserveOn(Dispatcher)
                    .Subscribe(ev => this.OnMouseDataSelectionEvent(ev.EventArgs));
            }
            Viewport.PropertyChanged += OnViewportPropertyChanged;
        }

        /// <summary>
        /// Called when we're removed from the visual tree, removes the mouse event hooks.
        /// </summary>
        protected override void OnUnloaded()
        {
            // Unhooked first, so viewport changes during teardown no longer write into
            // ZoomSettings.
            Viewport.PropertyChanged -= OnViewportPropertyChanged;

            // Unsubscribe this IDisposable (the observable was obtained from an IObservable to IEvent extension in the rx framework)
            if (mouseSelectionSubscription != null)
            {
                mouseSelectionSubscription.Dispose();
                mouseSelectionSubscription = null;
            }

            PreviewMouseMove -= this.OnScatterGraphPreviewMouseMove;
            PreviewMouseWheel -= this.OnScatterGraphPreviewMouseWheel;

            // Lets the next load apply the persisted zoom again.
            hasBeenRendered = false;

            base.OnUnloaded();
        }

        /// <summary>
        /// A dictionary of <see cref="MarkerPointsGraph"/>'s which represents the collection of data points held by this scatter graph.
        /// 
        /// </summary>
        private IDictionary<Guid, SelectableMarkerPointsGraph> markerPointGraphs;
        private VerticalAxisTitle axisTitleVertical;                                // The title of the vertical axis
        private HorizontalAxisTitle axisTitleHorizontal;                            // The title of the horizontal axis

        private SelectionMouseNavigation mouseNav;                                  // Object that provides mouse navigation over the scatter graph
        private IDisposable mouseSelectionSubscription;                             // Object which subscribes to the mouse selections on the graph

        private bool hasBeenFlipped = false;
        private bool hasBeenRendered = false;
    }
}
