/*
 * Draws a spectrum as a WPF element. Whenever the view, units, smoothing, draw style, cutoffs, bin
 * size or scale factor change, InvalidateData snapshots the dependency property values on the UI
 * thread, computes spectrum points on a worker task and hands the newest result back to the
 * dispatcher, which stores it in the read-only Points property. Axis changes only mark the
 * geometry stale, and OnRender rebuilds geometry lazily from Points mapped through the X and Y
 * axes. Geometry is either one figure, optionally collapsed per pixel column for large spectra, or
 * three figures split around an energy window. A split region set before any points exist is held
 * and applied when the first points arrive.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Media;
using NORVOLOR.Mustang.Data.Ed.Spectrum;
using NORVOLOR.Mustang.Data.Ed;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NORVOLOR.Mustang.Collections;
using System.Reactive.Disposables;
using System.Reactive;
using System.Windows.Threading;
using NORVOLOR.Mustang.Controls.Spectrum.Smoothing;
using NORVOLOR.Mustang.ReactiveExtensions;
using Microsoft.Win32;
using NORVOLOR.Mustang.Common;
using NORVOLOR.Mustang.Wds.Data;
using NORVOLOR.Mustang.SpectrumAnalysis.Utilities;

namespace NORVOLOR.Mustang.Controls.Spectrum
{
    /// <summary>
    /// Renders data from the given spectrum view.
    /// </summary>
    public sealed class SpectrumVisual : FrameworkElement, IAxisListener, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Above this many plot points GetSpectrumGeometry defaults to the per-pixel-column fast
        /// path unless the registry value overrides it; 8201 points is fast by default, 8200 is
        /// not.
        /// </summary>
        private const int SlowDrawPointsCountThreshold = 8200;

        /// <summary>
        /// Multiplier applied to each Y value in GetSpectrumPlotPoints before axis mapping; 1
        /// leaves the data unscaled.
        /// </summary>
        private double scaleFactor = 1;
        /// <summary>
        /// Single-figure geometry built by GetSpectrumGeometry, drawn by OnRender when split
        /// drawing is off or unavailable.
        /// </summary>
        private Geometry spectrumGeometry;
        /// <summary>
        /// Per-segment geometries from GetSplitSpectrumGeometry, indexed from 0 in draw order; set
        /// to null whenever the single-figure path runs.
        /// </summary>
        private List<Geometry> splitSpectrumGeometry;

        /// <summary>
        /// Throttled DataChanged subscription for the current SpectrumView; disposed and replaced
        /// whenever the view changes.
        /// </summary>
        private IDisposable dataChangedEventSubscription;

        /// <summary>
        /// Set by data and axis invalidation and cleared once OnRender has rebuilt geometry; starts
        /// true so the first render builds it.
        /// </summary>
        private bool geometryUpdateRequired = true;

        /// <summary>
        /// Incremented on the UI thread for each InvalidateData request; each background result
        /// carries the value it was started with.
        /// </summary>
        private int dataRequestVersion;

        /// <summary>
        /// Version of the result most recently written to Points; results with a lower version are
        /// discarded.
        /// </summary>
        private int renderedDataVersion;

        /// <summary>
        /// Window after validation against the current points' energy range, or null.
        /// </summary>
        private EnergyWindow splitRegion;
        /// <summary>
        /// Window requested while no points existed, or null when a null window was set;
        /// RenderPoints applies it once points arrive.
        /// </summary>
        private EnergyWindow requestedSplitRegion;
        private bool drawWithSplitGeometry;
        /// <summary>
        /// Indices into Points nearest the split region's lower and upper energies, filled in by
        /// UpdateSplitRegionPoints.
        /// </summary>
        private int splitStartPoint;
        private int splitEndPoint;

        /// <summary>
        /// Changing the view rewires event subscriptions and recomputes data; AffectsRender also
        /// schedules a redraw.
        /// </summary>
        public static readonly DependencyProperty SpectrumViewProperty = DependencyProperty.Register(
            "SpectrumView", typeof(ICommonSpectrumViewData), typeof(SpectrumVisual),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender,
                                          OnSpectrumViewChanged));

        public ICommonSpectrumViewData SpectrumView
        {
            get
            {
                return (ICommonSpectrumViewData)GetValue(SpectrumViewProperty);
            }
            set
            {
                SetValue(SpectrumViewProperty, value);
            }
        }

        /// <summary>
        /// Setting the factor requests a full data recompute; the factor itself is applied only
        /// when points are mapped to plot coordinates.
        /// </summary>
        internal double ScaleFactor
        {
            get
            {
                return scaleFactor;
            }
            set
            {
                scaleFactor = value;
                InvalidateData();
            }
        }

        public WdsPointContainerEntity WdsPoint { get; set; }

        private static void OnSpectrumViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ICommonSpectrumViewData newValue = e.NewValue as ICommonSpectrumViewData;
            ICommonSpectrumViewData oldValue = e.OldValue as ICommonSpectrumViewData;

            ((SpectrumVisual)d).OnSpectrumViewChanged(newValue, oldValue);
        }

        private void OnSpectrumViewChanged(ICommonSpectrumViewData newValue, ICommonSpectrumViewData oldValue)
        {
            // Detaches from the previous view so its bin-size changes no longer trigger
            // recomputation.
            if (oldValue is IBinSizeProvider oldBinSizeProvider)
            {
                oldBinSizeProvider.BinSizeChanged -= OnBinSizeProvider_BinSizeChanged;
            }

            InvalidateData();
            // Order matters: DisposeEventSubscription reads SpectrumView, which already holds
            // newValue here, so it removes any bin-size handler from the new view before the
            // handler is added below, keeping it attached once.
            DisposeEventSubscription();
            if (newValue != null)
            {
                // Data change notifications are rate-limited to 50 ms by default and to 500 ms
                // when the view is an IWdsScan.
                var intervalMilliseconds = 50;

                if (newValue is IBinSizeProvider binSizeProvider)
                {
                    binSizeProvider.BinSizeChanged += OnBinSizeProvider_BinSizeChanged;
                }

                if (newValue is IWdsScan)
                {
                    intervalMilliseconds = 500;
                }

                // DataChanged is wrapped into an observable via FromWeakEvent, passed through
                // ThrottleResponsive with the chosen interval, and each emission calls
                // OnSpectrumDataChanged, which recomputes data.
                var observable = newValue.FromWeakEvent<ICommonSpectrumViewData>(
                    (sp, eh) => sp.DataChanged += eh,
                    (sp, eh) => sp.DataChanged -= eh);

                dataChangedEventSubscription = observable
                    .ThrottleResponsive(System.TimeSpan.FromMilliseconds(intervalMilliseconds))
                    .Subscribe(OnSpectrumDataChanged);
            }
        }

        /// <summary>
        /// A new software bin size changes the point values, so the data is recomputed rather than
        /// only the geometry.
        /// </summary>
        private void OnBinSizeProvider_BinSizeChanged(object sender, EventArgs<short> e)
        {
            InvalidateData();
        }

        /// <summary>
        /// Returns null when no SpectrumView is set.
        /// </summary>
        public ILockingList<IPeakLabel> PeakLabels
        {
            get { return (SpectrumView?.PeakLabels); }
        }

        public static readonly DependencyProperty FillProperty = DependencyProperty.Register(
            "Fill", typeof(Brush), typeof(SpectrumVisual),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public Brush Fill
        {
            get
            {
                return (Brush)GetValue(FillProperty);
            }
            set
            {
                SetValue(FillProperty, value);
            }
        }

        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register(
            "Stroke", typeof(Pen), typeof(SpectrumVisual),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public Pen Stroke
        {
            get
            {
                return (Pen)GetValue(StrokeProperty);
            }
            set
            {
                SetValue(StrokeProperty, value);
            }
        }

        /// <summary>
        /// Read-only to outside callers: only SetPoints, through the private key, replaces the
        /// collection, and each replacement runs OnPointsChanged.
        /// </summary>
        private static readonly DependencyPropertyKey PointsPropertyKey = DependencyProperty.RegisterReadOnly(
            "Points", typeof(PointCollection), typeof(SpectrumVisual),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None, OnPointsChanged));
        public static readonly DependencyProperty PointsProperty = PointsPropertyKey.DependencyProperty;

        public PointCollection Points
        {
            get
            {
                return (PointCollection)GetValue(PointsProperty);
            }
        }

        private void SetPoints(PointCollection value)
        {
            SetValue(PointsPropertyKey, value);
        }

        private static void OnPointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SpectrumVisual)d).OnPointsChanged();
        }

        /// <summary>
        /// Passes this visual to the Y axis through UpdatePoints, then raises PropertyChanged so
        /// bindings on Points refresh.
        /// </summary>
        private void OnPointsChanged()
        {
            YAxis?.UpdatePoints(this);
            OnPropertyChanged("Points");
        }

        public static readonly DependencyProperty XAxisProperty = DependencyProperty.Register(
            "XAxis", typeof(IAxis), typeof(SpectrumVisual),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnXAxisChanged));

        public IAxis XAxis
        {
            get
            {
                return (IAxis)GetValue(XAxisProperty);
            }
            set
            {
                SetValue(XAxisProperty, value);
            }
        }

        private static void OnXAxisChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IAxis newValue = e.NewValue as IAxis;
            IAxis oldValue = e.OldValue as IAxis;

            ((SpectrumVisual)d).OnXAxisChanged(newValue, oldValue);
        }

        /// <summary>
        /// Moves this visual's listener registration from the old axis to the new one so
        /// AxisInvalidated reaches it; only geometry is rebuilt, since the point values do not
        /// depend on the axis.
        /// </summary>
        private void OnXAxisChanged(IAxis newValue, IAxis oldValue)
        {
            if (oldValue != null)
            {
                oldValue.RegisteredListeners.Remove(this);
            }

            if (newValue != null)
            {
                newValue.RegisteredListeners.Add(this);
            }

            InvalidateGeometry();
        }

        public static readonly DependencyProperty YAxisProperty = DependencyProperty.Register(
            "YAxis",
            typeof(IAxis),
            typeof(SpectrumVisual),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnYAxisChanged));

        public IAxis YAxis
        {
            get
            {
                return (IAxis)GetValue(YAxisProperty);
            }
            set
            {
                SetValue(YAxisProperty, value);
            }
        }

        private static void OnYAxisChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IAxis newValue = e.NewValue as IAxis;
            IAxis oldValue = e.OldValue as IAxis;

            ((SpectrumVisual)d).OnYAxisChanged(newValue, oldValue);
        }

        /// <summary>
        /// Same registration swap as for the X axis, followed by a geometry rebuild.
        /// </summary>
        private void OnYAxisChanged(IAxis newValue, IAxis oldValue)
        {
            if (oldValue != null)
            {
                oldValue.RegisteredListeners.Remove(this);
            }

            if (newValue != null)
            {
                newValue.RegisteredListeners.Add(this);
            }

            InvalidateGeometry();
        }

        /// <summary>
        /// Units are passed to GetSpectrumPoints, so a change recomputes the data; the property
        /// binds two-way by default.
        /// </summary>
        public static readonly DependencyProperty YAxisUnitsProperty = DependencyProperty.Register(
            "YAxisUnits",
            typeof(SpectrumUnit), typeof(SpectrumVisual),
            new FrameworkPropertyMetadata(SpectrumUnit.CountsPerSecondPerEv, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnYAxisUnitsChanged));

        public SpectrumUnit YAxisUnits
        {
            get { return (SpectrumUnit)GetValue(YAxisUnitsProperty); }
            set { SetValue(YAxisUnitsProperty, value); }
        }

        public static void OnYAxisUnitsChanged(DependencyObject d, DependencyPropertyChangedEventArgs ea)
        {
            ((SpectrumVisual)d).OnYAxisUnitsChanged();
        }

        private void OnYAxisUnitsChanged()
        {
            InvalidateData();
        }

        /// <summary>
        /// Defaults to NullSmoothingStrategy.Instance rather than null.
        /// </summary>
        public static readonly DependencyProperty SmoothingStrategyProperty = DependencyProperty.Register(
            "SmoothingStrategy", typeof(ISmoothingStrategy), typeof(SpectrumVisual),
            new FrameworkPropertyMetadata(NullSmoothingStrategy.Instance, OnSmoothingStrategyChanged));

        public ISmoothingStrategy SmoothingStrategy
        {
            get
            {
                return (ISmoothingStrategy)GetValue(SmoothingStrategyProperty);
            }
            set
            {
                SetValue(SmoothingStrategyProperty, value);
            }
        }

        private static void OnSmoothingStrategyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SpectrumVisual)d).OnSmoothingStrategyChanged(e);
        }

        /// <summary>
        /// Moves the UpdateRequired handler from the old strategy to the new one, so a strategy
        /// that reports a change triggers InvalidateData.
        /// </summary>
        private void OnSmoothingStrategyChanged(DependencyPropertyChangedEventArgs e)
        {
            ISmoothingStrategy oldValue = e.OldValue as ISmoothingStrategy;
            ISmoothingStrategy newValue = e.NewValue as ISmoothingStrategy;

            if (oldValue != null)
            {
                oldValue.UpdateRequired -= OnSmoothingStrategyUpdateRequired;
            }

            if (newValue != null)
            {
                newValue.UpdateRequired += OnSmoothingStrategyUpdateRequired;
            }

            InvalidateData();
        }

        public static readonly DependencyProperty DrawStyleProperty = DependencyProperty.Register(
            "DrawStyle", typeof(SpectrumDrawStyle), typeof(SpectrumVisual),
            new FrameworkPropertyMetadata(SpectrumDrawStyle.Histogram, OnDrawStyleChanged));

        public SpectrumDrawStyle DrawStyle
        {
            get
            {
                return (SpectrumDrawStyle)GetValue(DrawStyleProperty);
            }
            set
            {
                SetValue(DrawStyleProperty, value);
            }
        }

        private static void OnDrawStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SpectrumVisual)d).OnDrawStyleChanged();
        }

        private void OnDrawStyleChanged()
        {
            InvalidateData();
        }

        public SpectrumDrawStyle? DrawStyleOverride { get; set; }

        public static readonly DependencyProperty IsNoisePeakHiddenProperty = DependencyProperty.Register(
            "IsNoisePeakHidden", typeof(bool), typeof(SpectrumVisual),
            new FrameworkPropertyMetadata(false, OnNoisePeakPropertyChanged));

        public bool IsNoisePeakHidden
        {
            get
            {
                return (bool)GetValue(IsNoisePeakHiddenProperty);
            }
            set
            {
                SetValue(IsNoisePeakHiddenProperty, value);
            }
        }

        /// <summary>
        /// Passed to GetSpectrumPoints together with IsNoisePeakHidden; changing either recomputes
        /// the data.
        /// </summary>
        public static readonly DependencyProperty NoisePeakCutoffEnergyProperty = DependencyProperty.Register(
            "NoisePeakCutoffEnergy", typeof(double), typeof(SpectrumVisual),
            new FrameworkPropertyMetadata(0.12, OnNoisePeakPropertyChanged));

        public double NoisePeakCutoffEnergy
        {
            get
            {
                return (double)GetValue(NoisePeakCutoffEnergyProperty);
            }
            set
            {
                SetValue(NoisePeakCutoffEnergyProperty, value);
            }
        }

        private static void OnNoisePeakPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SpectrumVisual)d).InvalidateData();
        }

        /// <summary>
        /// When false, InvalidateData and OnRender pass null instead of SpectrumDataCutoffEnergy,
        /// so the stored cutoff is kept but ignored.
        /// </summary>
        public static readonly DependencyProperty IsSpectrumDataCutoffEnergyEnabledProperty = DependencyProperty.Register(
            "IsSpectrumDataCutoffEnergyEnabled", typeof(bool), typeof(SpectrumVisual),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender, OnIsSpectrumDataCutoffEnergyEnabledPropertyChanged));

        public bool IsSpectrumDataCutoffEnergyEnabled
        {
            get
            {
                return (bool)GetValue(IsSpectrumDataCutoffEnergyEnabledProperty);
            }
            set
            {
                SetValue(IsSpectrumDataCutoffEnergyEnabledProperty, value);
            }
        }

        private static void OnIsSpectrumDataCutoffEnergyEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SpectrumVisual)d).InvalidateData();
        }

        public static readonly DependencyProperty SpectrumDataCutoffEnergyProperty = DependencyProperty.Register(
            "SpectrumDataCutoffEnergy", typeof(double?), typeof(SpectrumVisual),
            new FrameworkPropertyMetadata(null, OnSpectrumDataCutoffEnergyPropertyChanged));

        public double? SpectrumDataCutoffEnergy
        {
            get
            {
                return (double?)GetValue(SpectrumDataCutoffEnergyProperty);
            }
            set
            {
                SetValue(SpectrumDataCutoffEnergyProperty, value);
            }
        }

        private static void OnSpectrumDataCutoffEnergyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SpectrumVisual)d).InvalidateData();
        }

        /// <summary>
        /// Rebuilds geometry only when the value actually changes; split drawing also needs a
        /// non-null SplitRegion.
        /// </summary>
        public bool DrawWithSplitGeometry
        {
            get
            {
                return drawWithSplitGeometry;
            }
            set
            {
                if (drawWithSplitGeometry != value)
                {
                    drawWithSplitGeometry = value;
                    InvalidateGeometry();
                }
            }
        }

        public EnergyWindow SplitRegion
        {
            get
            {
                return splitRegion;
            }
            // Stores the validated window, not the one given. With no points yet, the request is
            // held in requestedSplitRegion and null is stored; a window that clamps to nothing
            // also stores null.
            set
            {
                if (splitRegion != value)
                {
                    splitRegion = ValidateSplitRegion(value);
                    InvalidateGeometry();
                }
            }
        }

        /// <summary>
        /// Only WdsScanRegion is handled; the split methods throw InvalidOperationException for any
        /// other value once split drawing runs.
        /// </summary>
        public SplitGeometryDrawType SplitGeometryDrawType { get; set; }

        /// <summary>
        /// Raised by RenderPoints after a held split request has been assigned on arrival of
        /// points.
        /// </summary>
        public event EventHandler SplitRegionInitialized;

        static SpectrumVisual()
        {
            // Hit testing is off by default for this element, so mouse input passes through it.
            IsHitTestVisibleProperty.OverrideMetadata(typeof(SpectrumVisual), new UIPropertyMetadata(false));
        }

        public SpectrumVisual()
        {
            // Starts with an empty collection, so OnRender's synchronous fallback runs on the
            // first render after a view is set.
            SetPoints(new PointCollection());
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void OnSpectrumDataChanged(EventArgs e)
        {
            InvalidateData();
        }

        private void OnSmoothingStrategyUpdateRequired(object o, EventArgs ea)
        {
            InvalidateData();
        }

        void IAxisListener.AxisInvalidated(IAxis axis)
        {
            InvalidateGeometry();
        }

        /// <summary>
        /// Callable from any thread: off the UI thread it re-posts itself to the dispatcher,
        /// because dependency properties can only be read on the thread that owns the element.
        /// </summary>
        private void InvalidateData()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(InvalidateData));
                return;
            }

            // Snapshots every input here so the worker task never reads dependency properties.
            var view = SpectrumView;
            var smoothingStrategy = SmoothingStrategy;

            var drawStyle = DrawStyle;
            var isNoisePeakHidden = IsNoisePeakHidden;
            var noisePeakCutoffEnergy = NoisePeakCutoffEnergy;
            var spectrumDataCutoffEnergy = IsSpectrumDataCutoffEnergyEnabled ? SpectrumDataCutoffEnergy : null;
            var yAxisUnits = YAxisUnits;
            // A null view or one that is not an IBinSizeProvider uses a bin size of 1.
            var binSize = (short)((view as IBinSizeProvider)?.SoftwareBinSize ?? 1);
            // Example: requests 5 and 6 are in flight; if 6 lands first it renders and 5 is then
            // dropped, while if 5 lands first both render in turn.
            var requestVersion = ++dataRequestVersion;

            Task.Run(() =>
            {
                var points = SpectrumUtilities.GetSpectrumPoints(view, smoothingStrategy, drawStyle, isNoisePeakHidden, noisePeakCutoffEnergy, spectrumDataCutoffEnergy, yAxisUnits, binSize);

                Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // A result older than the one already drawn is dropped. Newer requests
                        // still pending do not hold a result back, so steady updates keep drawing.
                        if (requestVersion < renderedDataVersion)
                        {
                            return;
                        }

                        renderedDataVersion = requestVersion;

                        // Converted to a PointCollection inside the dispatcher callback on the UI
                        // thread, not in the worker task.
                        var pointCollection = SpectrumUtilities.CreatePointCollection(points);
                        RenderPoints(pointCollection);
                    }));
            });
        }

        /// <summary>
        /// Publishes new points, applies any held split request now that an energy range exists,
        /// and marks geometry for rebuild on the next render.
        /// </summary>
        private void RenderPoints(PointCollection points)
        {
            SetPoints(points);

            // Assigning SplitRegion revalidates the held request against the new points; the event
            // is raised after that assignment.
            if (SplitRegion == null && requestedSplitRegion != null)
            {
                SplitRegion = requestedSplitRegion;
                SplitRegionInitialized?.Invoke(this, EventArgs.Empty);
            }

            geometryUpdateRequired = true;
            InvalidateVisual();

        }

        /// <summary>
        /// Used when only the mapping to the screen changes, such as axes or split settings; Points
        /// is kept and OnRender rebuilds only the geometry.
        /// </summary>
        private void InvalidateGeometry()
        {
            geometryUpdateRequired = true;
            InvalidateVisual();
        }

        /// <summary>
        /// Maps data points to plot-area coordinates by sending all X values and all scaled Y
        /// values to the axes in two batches, then pairing them by index; returns null with no
        /// points or a missing axis. Example: with ScaleFactor 2, point (5.9, 100) is mapped as
        /// (5.9, 200).
        /// </summary>
        private Point[] GetSpectrumPlotPoints()
        {
            var points = Points;
            if (points == null || points.Count == 0)
            {
                return null;
            }

            var xAxis = XAxis;
            var yAxis = YAxis;
            if (xAxis == null || yAxis == null)
            {
                return null;
            }

            var sf = ScaleFactor;

            var count = points.Count;
            var xValues = new double[count];
            var yValues = new double[count];
            for (var i = 0; i < count; i++)
            {
                var p = points[i];
                xValues[i] = p.X;
                yValues[i] = p.Y * sf;
            }

            var xLocations = xAxis.GetPlotAreaCoordinates(xValues);
            var yLocations = yAxis.GetPlotAreaCoordinates(yValues);

            var result = new Point[count];

            for (var i = 0; i < count; i++)
            {
                result[i] = new Point(xLocations[i], yLocations[i]);
            }

            return result;
        }

        /// <summary>
        /// Rebuilds at most once per invalidation. The split path ignores the visible range and
        /// rebuilds only splitSpectrumGeometry, leaving spectrumGeometry as it was.
        /// </summary>
        private void UpdateSpectrumGeometryIfRequired(double xLowerVisible, double xUpperVisible)
        {
            if (geometryUpdateRequired)
            {
                if (SplitRegion == null || !DrawWithSplitGeometry)
                {
                    spectrumGeometry = GetSpectrumGeometry(xLowerVisible, xUpperVisible);
                    splitSpectrumGeometry = null;
                }
                else
                {
                    UpdateSplitRegionPoints();
                    splitSpectrumGeometry = GetSplitSpectrumGeometry();
                }
                geometryUpdateRequired = false;
            }
        }

        /// <summary>
        /// Clamps both energies into the X values of the first and last points, which treats Points
        /// as sorted by energy. Example: points spanning 0 to 20 and a window of 18 to 25 give 18
        /// to 20, while 25 to 30 collapses to 20 to 20 and returns null.
        /// </summary>
        private EnergyWindow ValidateSplitRegion(EnergyWindow splitRegion)
        {
            if (splitRegion == null || Points == null || Points.Count == 0)
            {
                requestedSplitRegion = splitRegion;
                return null;
            }

            var points = Points.ToArray();
            var xMin = points[0].X;
            var xMax = points[points.Count() - 1].X;

            var startEnergy = splitRegion.LowerEnergy.Clamp(xMin, xMax);
            var endEnergy = splitRegion.UpperEnergy.Clamp(xMin, xMax);

            if (startEnergy >= endEnergy)
            {
                return null;
            }
            return new EnergyWindow(startEnergy, endEnergy, splitRegion.Color);
        }

        /// <summary>
        /// Converts the region's energies to point indices; a failed lookup falls back to the first
        /// index for the start and the last index for the end. With no region or no points both are
        /// 0.
        /// </summary>
        private void UpdateSplitRegionPoints()
        {
            if (SplitRegion == null || Points == null || Points.Count == 0)
            {
                splitStartPoint = 0;
                splitEndPoint = 0;
                return;
            }

            var points = Points.ToArray();

            if (!SpectrumFunctions.TryGetIndexOfPointClosestToEnergy(points, SplitRegion.LowerEnergy, out splitStartPoint))
            {
                splitStartPoint = 0;
            }
            if (!SpectrumFunctions.TryGetIndexOfPointClosestToEnergy(points, SplitRegion.UpperEnergy, out splitEndPoint))
            {
                splitEndPoint = points.Length - 1;
            }
        }

        /// <summary>
        /// Returns the first point index, the point count and the isClosed flag for one segment,
        /// numbered 1 for left of the region, 2 for the region and 3 for the right. Example: with
        /// splitStartPoint 10 and splitEndPoint 20, segment 1 starts at 0 with 12 points and
        /// segment 2 starts at 10 with 11 points.
        /// </summary>
        private (int xPos0, int numberOfSegmentPoints, bool fillToInverseFillMode) GetSplitGeometrySettings(int segmentNumber)
        {
            switch (SplitGeometryDrawType)
            {
                case SplitGeometryDrawType.WdsScanRegion:
                    switch (segmentNumber)
                    {
                        // xPos0, numberOfSegmentPoints, fillToInverseFillMode
                        case 1:
                            return (0, splitStartPoint + 2, false);
                        case 2:
                            return (splitStartPoint, splitEndPoint - splitStartPoint + 1, true);
                        case 3:
                            return (splitEndPoint - 1, Points.Count - splitEndPoint - 1, false);
                        default:
                            throw new ArgumentException("Invalid value for: segmentNumber", nameof(segmentNumber));
                    }
                default:
                    throw new InvalidOperationException($"Unsupported {nameof(SplitGeometryDrawType)} value: {SplitGeometryDrawType}");
            }
        }

        /// <summary>
        /// Builds one filled figure per segment: it starts on a baseline at the segment's first X,
        /// runs along the segment's points, and drops back to the baseline at the last drawn
        /// point's X. The baseline is the Y of the first plot point.
        /// </summary>
        private List<Geometry> GetSplitSpectrumGeometry()
        {
            var plotPoints = GetSpectrumPlotPoints();
            if (plotPoints == null || plotPoints.Length == 0)
            {
                return null;
            }

            var result = new List<Geometry>();
            var numberOfSegments = GetNumberOfSegments();

            for (var i = 1; i <= numberOfSegments; i++)
            {
                var geo = new StreamGeometry();
                using (var context = geo.Open())
                {
                    var (xPos0, numberOfSegmentPoints, fillToInverseFillMode) = GetSplitGeometrySettings(i);
                    // The last BeginFigure argument is isClosed, so only a segment whose flag is
                    // true becomes a closed figure.
                    context.BeginFigure(new Point(plotPoints[xPos0].X, plotPoints[0].Y), true, fillToInverseFillMode);
                    var j = xPos0;
                    // Draws numberOfSegmentPoints - 1 points: with xPos0 0 and 12 points that is
                    // indices 0 to 10, so the left segment ends at splitStartPoint, where the
                    // region segment begins.
                    for (; j < (xPos0 + numberOfSegmentPoints - 1); j++)
                    {
                        context.LineTo(plotPoints[j], true, true);
                    }
                    // After the loop j is one past the last drawn index, so j - 1 is that index.
                    context.LineTo(new Point(plotPoints[j - 1].X, plotPoints[0].Y), true, true);
                }
                // Frozen so the geometry is immutable and can be reused across renders until the
                // next rebuild.
                geo.Freeze();
                result.Add(geo);
            }
            return result;
        }

        private int GetNumberOfSegments()
        {
            switch (SplitGeometryDrawType)
            {
                case SplitGeometryDrawType.WdsScanRegion:
                    return 3; // left, region, right
                default:
                    throw new InvalidOperationException($"Unsupported {nameof(SplitGeometryDrawType)} value: {SplitGeometryDrawType}");
            }
        }

        /// <summary>
        /// Builds a single open figure through the plot points, skipping runs outside the visible X
        /// range, and in fast mode collapsing each pixel column to four vertices.
        /// </summary>
        private Geometry GetSpectrumGeometry(double xLowerVisible, double xUpperVisible)
        {
            Point[] plotPoints = GetSpectrumPlotPoints();
            if (plotPoints == null || plotPoints.Length == 0)
            {
                return null;
            }

            var geo = new StreamGeometry();

            var points = 0;

            // Fast mode defaults on above the threshold; a registry value that parses as an
            // integer overrides it either way, with nonzero meaning fast.
            var fastSpectrumDraw = plotPoints.Length > SlowDrawPointsCountThreshold;
            if (int.TryParse(RegistryEntry.GetValue(@"AZtec\LiveAcquire", "UseFastDraw", RegistryView.Registry32), out var outcome))
            {
                fastSpectrumDraw = outcome != 0;
            }

            using (var context = geo.Open())
            {
                // The first point always starts the figure, even when it lies outside the visible
                // range.
                context.BeginFigure(plotPoints[0], true, false);
                for (var i = 1; i < plotPoints.Length; i++)
                {
                    // A point is kept when it or its neighbour on the inner side is visible, so
                    // lines still reach the edge from just outside it; the last point is always
                    // kept.
                    var p = plotPoints[i];
                    // Only draw points that are visible (skip those that are to the left or right of the
                    // visible portion of the x axis)
                    if (i != plotPoints.Length - 1 &&
                        ((p.X < xLowerVisible && plotPoints[i + 1].X < xLowerVisible) || (p.X > xUpperVisible && plotPoints[i - 1].X > xUpperVisible)))
                    {
                        continue;
                    }

                    if (!fastSpectrumDraw)
                    {
                        context.LineTo(p, true, true);
                        points++;
                    }
                    else
                    {
                        // Groups following points whose truncated X matches this pixel column.
                        // Example: X 10.1, 10.4, 10.8 with Y 50, 30, 40 emit (10.1,50), (10.1,30),
                        // (10.8,30), (10.8,40).
                        var pixelNumber = (int)p.X;
                        double x1 = p.X, x2 = x1;
                        double y1 = p.Y, y2 = p.Y;
                        double lastY = y1;
                        int j;
                        // Stops before the final point, so the last plot point is never merged
                        // into a group.
                        for (j = 1; i + j < plotPoints.Length - 1; j++)
                        {
                            var np = plotPoints[i + j];
                            if ((int)np.X != pixelNumber)
                            {
                                break;
                            }

                            x2 = np.X;
                            // Keeps the smallest plot-area Y of the column, counting the first
                            // point's Y.
                            y2 = Math.Min(y2, np.Y);
                            lastY = np.Y;
                        }

                        context.LineTo(new Point(x1, y1), true, true);
                        context.LineTo(new Point(x1, y2), true, true);
                        context.LineTo(new Point(x2, y2), true, true);
                        context.LineTo(new Point(x2, lastY), true, true);
                        points += 4;
                        // Skips the merged points; the outer loop's increment then lands on the
                        // first point of the next column.
                        i += j - 1;
                    }
                }
            }

            geo.Freeze();
            return geo;
        }

        /// <summary>
        /// Draws nothing without an X axis. Geometry is rebuilt here only when flagged, then either
        /// the single figure or each split segment is drawn.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            var xAxis = XAxis;
            if (xAxis == null)
            {
                return;
            }

            // if set to spectrum view, spectrum element exists, but spectrum view is changed
            // then collection will not be from copying from spectrum view properly.
            if (Points?.Count == 0 && SpectrumView != null)
            {
                // Fallback while Points is still empty: computes points synchronously on the UI
                // thread with the same inputs InvalidateData uses and sets them directly.
                var binSize = (short) ((SpectrumView as IBinSizeProvider)?.SoftwareBinSize ?? 1);
                var spectrumPoints =
                    SpectrumUtilities.GetSpectrumPoints(
                        SpectrumView, 
                        SmoothingStrategy, 
                        DrawStyle,
                        IsNoisePeakHidden,
                        NoisePeakCutoffEnergy, 
                        IsSpectrumDataCutoffEnergyEnabled ? SpectrumDataCutoffEnergy : null,
                        YAxisUnits,
                        binSize);
                var pointCollection = SpectrumUtilities.CreatePointCollection(spectrumPoints);
                SetPoints(pointCollection);
            }
                
            // The axis minimum and maximum in plot-area coordinates bound the visible range used
            // for culling.
            var xLower = xAxis.GetPlotAreaCoordinate(xAxis.Minimum);
            var xUpper = xAxis.GetPlotAreaCoordinate(xAxis.Maximum);

            UpdateSpectrumGeometryIfRequired(xLower, xUpper);

            // Falls back to the single figure when split drawing is off, no region is set, or no
            // split geometry was built.
            if (!DrawWithSplitGeometry || splitSpectrumGeometry == null || SplitRegion == null)
            {
                drawingContext.DrawGeometry(Fill, Stroke, spectrumGeometry);
            }
            else
            {
                for (var i = 0; i < splitSpectrumGeometry.Count; i++)
                {
                    DrawSpectrumSegment(drawingContext, i);
                }
            }
        }

        /// <summary>
        /// Index i is 0-based, so i == 1 is the middle segment, the region, which is filled with
        /// the stroke's brush when a stroke exists; the other segments use Fill.
        /// </summary>
        private void DrawSpectrumSegment(DrawingContext drawingContext, int i)
        {
            switch (SplitGeometryDrawType)
            {
                case SplitGeometryDrawType.WdsScanRegion:
                    if (i == 1 && Stroke != null)
                    {
                        drawingContext.DrawGeometry(Stroke.Brush, Stroke, splitSpectrumGeometry[i]);
                    }
                    else
                    {
                        drawingContext.DrawGeometry(Fill, Stroke, splitSpectrumGeometry[i]);
                    }
                    break;
                default:
                    throw new InvalidOperationException($"Unsupported {nameof(SplitGeometryDrawType)} value: {SplitGeometryDrawType}");
            }
        }

        /// <summary>
        /// Removes the bin-size handler from whatever SpectrumView currently holds and disposes the
        /// throttled DataChanged subscription; the field is nulled, so a second call does not
        /// dispose it again.
        /// </summary>
        private void DisposeEventSubscription()
        {
            if (SpectrumView is IBinSizeProvider binSizeProvider)
            {
                binSizeProvider.BinSizeChanged -= OnBinSizeProvider_BinSizeChanged;
            }

            if (dataChangedEventSubscription != null)
            {
                dataChangedEventSubscription.Dispose();
                dataChangedEventSubscription = null;
            }
        }

        /// <summary>
        /// Detaches from the current view's events through DisposeEventSubscription.
        /// </summary>
        public void Dispose()
        {
            DisposeEventSubscription();
        }
    }
}
