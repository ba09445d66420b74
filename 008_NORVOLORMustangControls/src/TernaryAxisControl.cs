/*
 * Draws one edge axis of a ternary plot as a WPF control: tick marks go into a Path of line
 * geometries and text labels go onto a canvas, both taken from the control template. Changes to
 * properties, the transform or the render size set a flag and invalidate the control, and OnRender
 * then runs RenderUI. RenderUI maps VisibleRange to screen coordinates, asks the ticks provider
 * for ticks and adjusts the tick count until labels neither overlap nor leave wide gaps. It then
 * places ticks and labels along the edge chosen by AxisPlacement, using per-placement delegates
 * that turn a screen distance into a point tilted by AxisRotation. Ticks, labels and screen
 * positions are kept in parallel arrays with the same indexes, and ScreenTicksChanged announces
 * the final result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.Charts.Axes;
using Microsoft.Research.DynamicDataDisplay.Charts.Axes.GenericLocational;
using Microsoft.Research.DynamicDataDisplay.Common;
using Microsoft.Research.DynamicDataDisplay.Common.Auxiliary;

namespace NORVOLOR.Mustang.Controls;

/// <summary>
/// The template has to supply a Path for tick lines and two TriangularAxisCanvas parts under these
/// names. OnApplyTemplate dereferences both canvases, and RenderUI writes to the Path and to the
/// labels canvas.
/// </summary>
[TemplatePart(Name = PART_TicksPath, Type = typeof(Path))]
[TemplatePart(Name = PART_TicksCanvas, Type = typeof(TriangularAxisCanvas))]
[TemplatePart(Name = PART_LabelsCanvas, Type = typeof(TriangularAxisCanvas))]
public class TernaryAxisControl : Control
{
    private const string PART_LabelsCanvas = "PART_LabelsCanvas";
    private const string PART_TicksCanvas = "PART_TicksCanvas";
    private const string PART_TicksPath = "PART_TicksPath";
    /// <summary>
    /// Label spacing thresholds used by CheckLabelsArrangement, in multiples of a label's size
    /// along the axis: a gap wider than three sizes counts as empty space, and a gap narrower than
    /// 1.6 sizes counts as overlap.
    /// </summary>
    private const double IncreaseRatio = 3.0;
    private const double DecreaseRatio = 1.6;

    /// <summary>
    /// When this changes, a new GenericLocationalTicksProvider is built on the new list. A later
    /// VisibleRange change replaces that provider with evenly spaced values and uses only this
    /// list's count.
    /// </summary>
    public static readonly DependencyProperty AxisValuesProperty = DependencyProperty.Register(
        nameof(AxisValues),
        typeof(IList<double>),
        typeof(TernaryAxisControl),
        new PropertyMetadata(new List<double>(), OnAxisValuesPropertyChanged));

    /// <summary>
    /// Edge angle in degrees, turned into radians by AxisRotationAngle. The side placements use its
    /// sine and cosine to tilt the whole axis, while the bottom placement uses them only to tilt
    /// the tick marks.
    /// </summary>
    public static readonly DependencyProperty AxisRotationProperty = DependencyProperty.Register(
        nameof(AxisRotation),
        typeof(double),
        typeof(TernaryAxisControl),
        new PropertyMetadata(30.0, OnAxisRotationPropertyChanged));

    public static readonly DependencyProperty AxisPlacementProperty = DependencyProperty.Register(
        nameof(AxisPlacement),
        typeof(AxisPlacement),
        typeof(TernaryAxisControl),
        new PropertyMetadata(AxisPlacement.Bottom, OnAxisPlacementPropertyChanged));

    /// <summary>
    /// Only marks the UI for a rebuild, through AffectsRender and OnPropertyChanged. Tick positions
    /// and the transform come from VisibleRange.
    /// </summary>
    public static readonly DependencyProperty AxisRangeProperty = DependencyProperty.Register(
        nameof(AxisRange),
        typeof(Range<double>),
        typeof(TernaryAxisControl),
        new FrameworkPropertyMetadata(
            default(Range<double>),
            FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// The data interval the axis spans. It sets the transform's data rectangle, feeds the ticks
    /// provider and, on change, regenerates the tick values. An empty range makes RenderUI draw
    /// nothing.
    /// </summary>
    public static readonly DependencyProperty VisibleRangeProperty = DependencyProperty.Register(
        nameof(VisibleRange),
        typeof(Range<double>),
        typeof(TernaryAxisControl),
        new PropertyMetadata(default(Range<double>), OnVisibleRangePropertyChanged));

    /// <summary>
    /// Pixel offsets added to each label's Canvas.Top (this one) and Canvas.Left
    /// (TickHorizontalOffset) in DoDrawCommonLabels. They move labels only, not tick lines.
    /// </summary>
    public static readonly DependencyProperty TickVerticalOffsetProperty = DependencyProperty.Register(
        nameof(TickVerticalOffset),
        typeof(double),
        typeof(TernaryAxisControl),
        new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty TickHorizontalOffsetProperty = DependencyProperty.Register(
        nameof(TickHorizontalOffset),
        typeof(double),
        typeof(TernaryAxisControl),
        new FrameworkPropertyMetadata(
            0.0,
            FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty DrawTicksProperty = DependencyProperty.Register(
        nameof(DrawTicks),
        typeof(bool),
        typeof(TernaryAxisControl),
        new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// Tick length in pixels. In all three placements the outer tick point lies this far from the
    /// inner one, and labels are anchored at that outer end.
    /// </summary>
    public static readonly DependencyProperty TickLengthPxProperty = DependencyProperty.Register(
        nameof(TickLengthPx),
        typeof(int),
        typeof(TernaryAxisControl),
        new FrameworkPropertyMetadata(10, FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// When false, a tick whose label slot is null gets neither a line nor a TernaryTickInfo.
    /// </summary>
    public static readonly DependencyProperty DrawTicksOnEmptyLabelsProperty = DependencyProperty.Register(
        nameof(DrawTicksOnEmptyLabels),
        typeof(bool),
        typeof(TernaryAxisControl),
        new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// Pixel inset applied to labels that DoDrawCommonLabels snaps to either end of the axis.
    /// </summary>
    public static readonly DependencyProperty EndTickAxisMarginPxProperty = DependencyProperty.Register(
        nameof(EndTickAxisMarginPx),
        typeof(int),
        typeof(TernaryAxisControl),
        new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// Composite format applied with the current culture to each tick value. For example,
    /// "{0:0.00}" turns 0.5 into 0.50, with the culture's decimal separator.
    /// </summary>
    public static readonly DependencyProperty LabelStringFormatProperty = DependencyProperty.Register(
        nameof(LabelStringFormat),
        typeof(string),
        typeof(TernaryAxisControl),
        new PropertyMetadata("{0}", OnStringFormatPropertyChanged));

    /// <summary>
    /// Copied onto every TextBlock label when CreateTicks creates labels. Changing it requests a
    /// rebuild so that new labels pick it up.
    /// </summary>
    public static readonly DependencyProperty TextBlockStrokeProperty = DependencyProperty.Register(
        nameof(TextBlockStroke),
        typeof(Brush),
        typeof(TernaryAxisControl),
        new FrameworkPropertyMetadata(
            Brushes.Black,
            FrameworkPropertyMetadataOptions.AffectsRender,
            OnTextBlockStrokePropertyChanged));

    /// <summary>
    /// The tick count reached by the last search. CreateTicks starts from it and stores its final
    /// count back, so each render begins where the previous one ended.
    /// </summary>
    private int previousTickCount = DefaultTicksProvider.DefaultTicksCount;
    /// <summary>
    /// Reuses LineGeometry objects between renders. RenderUI returns the previous group's lines
    /// here before drawing, and DoDrawTicks takes lines back out.
    /// </summary>
    private readonly ResourcePool<LineGeometry> lineGeomPool = new();
    private TriangularAxisCanvas labelsCanvas;
    private TriangularAxisCanvas ticksCanvas;
    private Path ticksPath;
    private LabelProviderBase<double> labelProvider;
    /// <summary>
    /// Labels parallel to ticks: entry i belongs to tick i. A null entry gets no label and, unless
    /// DrawTicksOnEmptyLabels is set, no tick line.
    /// </summary>
    private UIElement[] labels;
    private ITicksProvider<double> ticksProvider;
    private ITicksInfo<double> ticksInfo;
    /// <summary>
    /// Placement-specific delegates set by UpdateSizeGetters: getSize measures a label along the
    /// axis, getCoordinate picks the screen coordinate, createDataPoint lifts a value to a data
    /// point, and the createScreenPoint pair give a tick's inner and outer end. The constructor
    /// replaces these initial values.
    /// </summary>
    private Func<Size, double> getSize = size => size.Width;
    private Func<Point, double> getCoordinate = p => p.X;
    private Func<double, Point> createDataPoint = d => new Point(d, 0);
    private Func<double, Point> createScreenPoint1 = d => new Point(d, 0);
    private Func<double, double, Point> createScreenPoint2 = (d, size) => new Point(d, size);
    /// <summary>
    /// Maps data to screen. While the control is independent, RenderUI rebuilds it from
    /// VisibleRange and the render size on each rebuild; otherwise it is whatever the Transform
    /// property was given.
    /// </summary>
    private CoordinateTransform transform = CoordinateTransform.CreateDefault();
    private GeometryGroup geomGroup = new();
    /// <summary>
    /// Cleared while an UpdateRegionHolder is open, so that setting Transform does not request a
    /// rebuild each time.
    /// </summary>
    private bool updateOnCommonChange = true;
    /// <summary>
    /// While true, RenderUI rebuilds the transform itself. MakeDependent switches this off, and
    /// nothing shown switches it back on.
    /// </summary>
    private bool independent = true;
    /// <summary>
    /// Per-tick screen results of the last render. Entries for ticks that DoDrawTicks skips are
    /// left unset.
    /// </summary>
    private TernaryTickInfo[] ternaryTicksInfo;
    private double[] ticks;
    private double[] screenTicks;

    /// <summary>
    /// Starts with an empty tick list. The provider is replaced when AxisValues or VisibleRange
    /// changes.
    /// </summary>
    public TernaryAxisControl()
        : this([])
    {
    }

    /// <summary>
    /// The collection goes only to the ticks provider; the AxisValues property keeps its default.
    /// The label formatter reads LabelStringFormat each time it formats a label. UpdateSizeGetters
    /// installs the delegates for the default Bottom placement.
    /// </summary>
    public TernaryAxisControl(IList<double> axisCollection)
    {
        ticksProvider = new GenericLocationalTicksProvider<double, double>(
            axisCollection,
            t => t);

        labelProvider = new GenericLabelProvider<double>
        {
            CustomFormatter = ti => string.Format(CultureInfo.CurrentCulture, LabelStringFormat, ti.Tick)
        };

        UpdateSizeGetters();
    }

    public IList<double> AxisValues
    {
        get => (IList<double>)GetValue(AxisValuesProperty);
        set => SetValue(AxisValuesProperty, value);
    }

    public double AxisRotation
    {
        get => (double)GetValue(AxisRotationProperty);
        set => SetValue(AxisRotationProperty, value);
    }

    public AxisPlacement AxisPlacement
    {
        get => (AxisPlacement)GetValue(AxisPlacementProperty);
        set => SetValue(AxisPlacementProperty, value);
    }

    public Range<double> AxisRange
    {
        get => (Range<double>)GetValue(AxisRangeProperty);
        set => SetValue(AxisRangeProperty, value);
    }

    public Range<double> VisibleRange
    {
        get => (Range<double>)GetValue(VisibleRangeProperty);
        set => SetValue(VisibleRangeProperty, value);
    }

    public double TickVerticalOffset
    {
        get => (double)GetValue(TickVerticalOffsetProperty);
        set => SetValue(TickVerticalOffsetProperty, value);
    }

    public double TickHorizontalOffset
    {
        get => (double)GetValue(TickHorizontalOffsetProperty);
        set => SetValue(TickHorizontalOffsetProperty, value);
    }

    public bool DrawTicks
    {
        get => (bool)GetValue(DrawTicksProperty);
        set => SetValue(DrawTicksProperty, value);
    }

    public int TickLengthPx
    {
        get => (int)GetValue(TickLengthPxProperty);
        set => SetValue(TickLengthPxProperty, value);
    }

    public bool DrawTicksOnEmptyLabels
    {
        get => (bool)GetValue(DrawTicksOnEmptyLabelsProperty);
        set => SetValue(DrawTicksOnEmptyLabelsProperty, value);
    }

    public int EndTickAxisMarginPx
    {
        get => (int)GetValue(EndTickAxisMarginPxProperty);
        set => SetValue(EndTickAxisMarginPxProperty, value);
    }

    public string LabelStringFormat
    {
        get => (string)GetValue(LabelStringFormatProperty);
        set => SetValue(LabelStringFormatProperty, value);
    }

    /// <summary>
    /// Gets or sets brush of axis text labels foreground.
    /// </summary>
    public Brush TextBlockStroke
    {
        get => (Brush)GetValue(TextBlockStrokeProperty);
        set => SetValue(TextBlockStrokeProperty, value);
    }

    /// <summary>
    /// Outside an update region, setting this requests a rebuild at once; inside one,
    /// UpdateRegionHolder decides when it is disposed. While the control is independent, RenderUI
    /// overwrites this value from VisibleRange.
    /// </summary>
    public CoordinateTransform Transform
    {
        get => transform;
        set
        {
            transform = value;
            if (updateOnCommonChange)
            {
                UpdateUI();
            }
        }
    }

    /// <summary>
    /// Filled by RenderUI, and null until a render gets past its early exits.
    /// </summary>
    internal TernaryTickInfo[] TernaryTicksInfo => ternaryTicksInfo;

    internal double[] ScreenTicks => screenTicks;

    internal LabelProviderBase<double> LabelProvider => labelProvider;

    internal ITicksProvider<double> TicksProvider => ticksProvider;

    /// <summary>
    /// Raised at the end of each RenderUI that gets past its early exits, once ticks, labels and
    /// screen positions are final.
    /// </summary>
    internal event EventHandler ScreenTicksChanged;

    /// <summary>
    /// After this call RenderUI no longer rebuilds the transform from VisibleRange and the render
    /// size, so Transform is used as it was set.
    /// </summary>
    internal void MakeDependent()
    {
        independent = false;
    }

    /// <summary>
    /// Chooses the delegates for the current placement. All three placements read positions along
    /// screen X. The sides measure a label by its box diagonal, which bounds its extent in any
    /// direction, so a 30 by 40 label counts as 50; the bottom uses width only. Any other placement
    /// throws, both here and from the placement change callback.
    /// </summary>
    private void UpdateSizeGetters()
    {
        switch (AxisPlacement)
        {
            case AxisPlacement.Left:
                createDataPoint = d => ConvertFromDataValueToPoint(d);
                createScreenPoint1 = d => GetRotatedScreenPoint1Left(d);
                createScreenPoint2 = (d, size) => GetRotatedScreenPoint2Left(d);
                getSize = size => Pythagoras(size.Width, size.Height);
                getCoordinate = point => point.X;
                break;
            case AxisPlacement.Right:
                createDataPoint = d => ConvertFromDataValueToPoint(d);
                createScreenPoint1 = d => GetRotatedScreenPoint1Right(d);
                createScreenPoint2 = (d, size) => GetRotatedScreenPoint2Right(d);
                getSize = size => Pythagoras(size.Width, size.Height);
                getCoordinate = point => point.X;
                break;
            case AxisPlacement.Bottom:
                createDataPoint = d => ConvertFromDataValueToPoint(d);
                createScreenPoint1 = d => GetRotatedScreenPoint1Bottom(d);
                createScreenPoint2 = (d, size) => GetRotatedScreenPoint2Bottom(d);
                getSize = size => size.Width;
                getCoordinate = point => point.X;
                break;
            default:
                throw new NotSupportedException("Unexpected axis placement for ternary plot.");
        }
    }

    /// <summary>
    /// The left edge starts at the bottom-left corner and climbs as the distance grows: x grows by
    /// the sine and y falls by the cosine. At 30 degrees, a distance of 100 gives x 50 and y equal
    /// to RenderSize.Height minus about 86.6.
    /// </summary>
    private Point GetRotatedScreenPoint1Left(double dataVal)
    {
        var newPoint = new Point(Math.Sin(AxisRotationAngle) * dataVal, RenderSize.Height - (dataVal * Math.Cos(AxisRotationAngle)));
        return newPoint;
    }

    /// <summary>
    /// The outer tick end on the left edge sits TickLengthPx straight to the left of the inner end.
    /// </summary>
    private Point GetRotatedScreenPoint2Left(double dataVal)
    {
        var tickLengthPx = TickLengthPx;
        var newPoint = new Point(Math.Sin(AxisRotationAngle) * dataVal - tickLengthPx, RenderSize.Height - (dataVal * Math.Cos(AxisRotationAngle)));
        return newPoint;
    }

    /// <summary>
    /// The right edge starts at the top middle and runs down and to the right. At 30 degrees, a
    /// distance of 100 gives x equal to half the width plus 50, and y about 86.6.
    /// </summary>
    private Point GetRotatedScreenPoint1Right(double dataVal)
    {
        var newPoint = new Point((RenderSize.Width * 0.5) + (Math.Sin(AxisRotationAngle) * dataVal), dataVal * Math.Cos(AxisRotationAngle));
        return newPoint;
    }

    /// <summary>
    /// The outer end lies TickLengthPx from the inner end: x moves right by the sine times the
    /// length, and y moves up by the cosine times the length.
    /// </summary>
    private Point GetRotatedScreenPoint2Right(double dataVal)
    {
        var tickLengthPx = TickLengthPx;
        var newPoint = new Point(0.5 * RenderSize.Width + (Math.Sin(AxisRotationAngle) * (dataVal + tickLengthPx)), (dataVal - tickLengthPx) * Math.Cos(AxisRotationAngle));
        return newPoint;
    }

    /// <summary>
    /// The bottom edge runs along y 0 from the right end towards the left: distance 0 sits at
    /// RenderSize.Width, and a distance equal to the width reaches x 0.
    /// </summary>
    private Point GetRotatedScreenPoint1Bottom(double dataVal) => new(RenderSize.Width - dataVal, 0);

    /// <summary>
    /// The bottom tick is tilted by the rotation. At 30 degrees with a length of 10, the outer end
    /// sits 5 px right of and about 8.7 px below the inner end.
    /// </summary>
    private Point GetRotatedScreenPoint2Bottom(double dataVal)
    {
        var tickLengthPx = TickLengthPx;
        var newPoint = new Point(RenderSize.Width - dataVal + (tickLengthPx * Math.Sin(AxisRotationAngle)), tickLengthPx * Math.Cos(AxisRotationAngle));
        return newPoint;
    }

    /// <summary>
    /// Lines already in the new Path's geometry group go back to the pool so that DoDrawTicks can
    /// reuse them. The canvases receive AxisPlacement only here, so they keep the placement that
    /// was current when the template was applied.
    /// </summary>
    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        ticksPath = GetTemplateChild(PART_TicksPath) as Path;

        if (ticksPath is not null)
        {
            if (ticksPath.Data is GeometryGroup geomGroup)
            {
                foreach (var line in geomGroup.Children.OfType<LineGeometry>())
                {
                    lineGeomPool.Put(line);
                }

                geomGroup.Children.Clear();
            }

            ticksPath.SnapsToDevicePixels = true;
        }

        // The canvas fields still point at the previous template's parts here, because they are
        // reassigned below. Setting labels to null stops CreateTicks from releasing the old array
        // again on the next render.
        if (ticksCanvas is not null && labelProvider is not null)
        {
            foreach (UIElement child in ticksCanvas.Children)
            {
                if (child is not null)
                {
                    labelProvider.ReleaseLabel(child);
                }
            }

            labels = null;

            ticksCanvas.Children.Clear();
            labelsCanvas.Children.Clear();
        }

        ticksCanvas = GetTemplateChild(PART_TicksCanvas) as TriangularAxisCanvas;
        ticksCanvas.AxisPlacement = AxisPlacement;

        labelsCanvas = GetTemplateChild(PART_LabelsCanvas) as TriangularAxisCanvas;
        labelsCanvas.AxisPlacement = AxisPlacement;
    }

    private bool uiUpdateRequired;
    /// <summary>
    /// Marks the axis for a full rebuild; the work happens in RenderUI during the next OnRender, so
    /// several calls before one render cost a single rebuild.
    /// </summary>
    internal void UpdateUI()
    {
        uiUpdateRequired = true;
        InvalidateMeasure();
        InvalidateVisual();
    }

    /// <summary>
    /// Meant for a using block: setting Transform inside it does not trigger rebuilds, and
    /// disposing it issues at most one UpdateUI, when something relevant changed or forceUpdate is
    /// true. VisibleRange changes still call UpdateUI from their own callback.
    /// </summary>
    internal IDisposable OpenUpdateRegion(bool forceUpdate)
    {
        return new UpdateRegionHolder(this, forceUpdate);
    }

    private sealed class UpdateRegionHolder : IDisposable
    {
        private Range<double> prevRange;
        private CoordinateTransform prevTransform;
        private TernaryAxisControl owner;
        private readonly bool forceUpdate;

        public UpdateRegionHolder(TernaryAxisControl owner, bool forceUpdate)
        {
            this.owner = owner;
            owner.updateOnCommonChange = false;

            prevTransform = owner.transform;
            prevRange = owner.VisibleRange;
            this.forceUpdate = forceUpdate;
        }

        /// <summary>
        /// Compares against the values captured when the region opened: the visible range, the
        /// screen extent along the axis (width for the bottom, height for the sides) and the data
        /// transform.
        /// </summary>
        public void Dispose()
        {
            owner.updateOnCommonChange = true;

            var plotRectChanged = owner.VisibleRange != prevRange;

            Rect currentScreenRect = owner.Transform.ScreenRect;
            Rect prevScreenRect = prevTransform.ScreenRect;
            if (owner.AxisPlacement == AxisPlacement.Bottom)
            {
                plotRectChanged |= prevScreenRect.Width != currentScreenRect.Width;
            }
            else
            {
                plotRectChanged |= prevScreenRect.Height != currentScreenRect.Height;
            }

            plotRectChanged |= owner.transform.DataTransform != prevTransform.DataTransform;
            plotRectChanged |= forceUpdate;

            if (plotRectChanged)
            {
                owner.UpdateUI();
            }

            owner = null;
        }
    }

    /// <summary>
    /// RenderUI runs inside the render pass and returns at once unless a rebuild was requested.
    /// </summary>
    protected override void OnRender(DrawingContext drawingContext)
    {
        base.OnRender(drawingContext);
        RenderUI();
    }

    /// <summary>
    /// These properties are registered with AffectsRender, which only invalidates the visual.
    /// Setting the flag here makes the resulting render actually rebuild ticks and labels.
    /// </summary>
    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        if (e.Property == DrawTicksProperty ||
            e.Property == TickLengthPxProperty ||
            e.Property == TickVerticalOffsetProperty ||
            e.Property == TickHorizontalOffsetProperty ||
            e.Property == DrawTicksOnEmptyLabelsProperty ||
            e.Property == EndTickAxisMarginPxProperty ||
            e.Property == AxisRangeProperty)
        {
            uiUpdateRequired = true;
        }
    }

    /// <summary>
    /// A new size changes both the transform and the edge geometry, so the axis is rebuilt on the
    /// next render.
    /// </summary>
    protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
    {
        base.OnRenderSizeChanged(sizeInfo);
        uiUpdateRequired = true;
        InvalidateVisual();
    }

    private void RenderUI()
    {
        // Rendering only does work after UpdateUI has set this flag, and the flag is cleared at
        // once. Render-affecting property changes and size changes also set this flag.
        if (!uiUpdateRequired)
        {
            return;
        }

        // Because the flag is cleared before the checks below, an early return drops the request
        // until something sets the flag again.
        uiUpdateRequired = false;

        if (VisibleRange.IsEmpty)
        {
            return;
        }

        if (transform == null)
        {
            return;
        }

        var newRenderSize = RenderSize;

        if (independent)
        {
            InitTransform(newRenderSize);
        }

        var isHorizontal = AxisPlacement == AxisPlacement.Bottom;

        if ((transform.ScreenRect.Width == 0 && isHorizontal) ||
            (transform.ScreenRect.Height == 0 && !isHorizontal))
        {
            // No sense/can't do anything else
            return;
        }

        CreateTicks(newRenderSize);

        // Working copies let a tick whose screen position is NaN or infinite be removed from ticks
        // and labels at the same index, which keeps the arrays parallel.
        var visibleTicks = new List<double>(ticks);
        var visibleScreenTicks = new List<double>(ticks.Length);
        var visibleLabels = new List<UIElement>(labels);

        // i advances only when a tick is kept, because RemoveAt shifts the next tick into slot i.
        for (var i = 0; i < visibleTicks.Count;)
        {
            // getting coordinate of tick on screen
            var t = visibleTicks[i];
            var coord = ToScreen(t);

            if (MathHelper.IsFinite(coord))
            {
                visibleScreenTicks.Add(coord);
                i++;
            }
            else
            {
                visibleTicks.RemoveAt(i);
                visibleLabels.RemoveAt(i);
            }
        }

        ticks = visibleTicks.ToArray();
        screenTicks = visibleScreenTicks.ToArray();
        labels = visibleLabels.ToArray();

        // Lines from the previous render return to the pool first, so DoDrawTicks can reuse them
        // for this render.
        for (var i = 0; i < geomGroup.Children.Count; i++)
        {
            var g = (LineGeometry)geomGroup.Children[i];
            lineGeomPool.Put(g);
        }

        geomGroup = new GeometryGroup
        {
            Children = new GeometryCollection(lineGeomPool.Count)
        };

        // ticks drawing
        DoDrawTicks(screenTicks, geomGroup.Children, DrawTicks);
        // The new group replaces the old one. This needs PART_TicksPath to be present in the
        // template.
        ticksPath.Data = geomGroup;

        // draw labels
        DoDrawCommonLabels(screenTicks, newRenderSize);

        ScreenTicksChanged.Raise(this);
    }

    /// <summary>
    /// Searches for a tick count whose labels fit. Each pass asks the provider for ticks at the
    /// current count, rebuilds the labels, and lets CheckLabelsArrangement vote for fewer or more
    /// ticks. The search stops when the provider returns as many ticks as the last pass, when the
    /// arrangement is fine, when a decrease is followed by an increase, or when the provider cannot
    /// change the count. The final count is kept for the next render.
    /// </summary>
    private void CreateTicks(Size renderSize)
    {
        TickCountChange tickCountChange = TickCountChange.NotChanged;

        Size ticksRenderSize = renderSize;

        // -1 never equals an array length, so the first pass always creates labels.
        int ticksCount = -1;
        var localPreTicksCount = previousTickCount;

        do
        {
            ticksInfo = ticksProvider.GetTicks(VisibleRange, localPreTicksCount);
            ticks = ticksInfo.Ticks;

            if (ticks.Length == ticksCount)
            {
                tickCountChange = TickCountChange.NotChanged;
                break;
            }

            ticksCount = ticks.Length;

            // The old labels go back to the provider before new ones are made on each pass.
            if (labels is not null)
            {
                for (var i = 0; i < labels.Length; i++)
                {
                    labelProvider.ReleaseLabel(labels[i]);
                }
            }

            labels = labelProvider.CreateLabels(ticksInfo);

            foreach (var el in labels.OfType<TextBlock>())
            {
                el.Foreground = TextBlockStroke;
            }

            var previousTickCountChange = tickCountChange;

            tickCountChange = CheckLabelsArrangement(labels, ticks, ticksRenderSize);

            // A decrease followed by an increase would swing back and forth, so the search settles
            // on the current ticks.
            if (previousTickCountChange == TickCountChange.Decreased && tickCountChange == TickCountChange.Increased)
            {
                tickCountChange = TickCountChange.NotChanged;
            }

            if (tickCountChange != TickCountChange.NotChanged)
            {
                var old = localPreTicksCount;

                if (tickCountChange == TickCountChange.Decreased)
                {
                    localPreTicksCount = ticksProvider.DecreaseTickCount(localPreTicksCount);
                }
                else
                {
                    // Increasing starts from the number of ticks actually returned, while
                    // decreasing starts from the count that was requested.
                    localPreTicksCount = ticksProvider.IncreaseTickCount(ticks.Length);
                }

                // sometimes different tick providers can't give desired tick count,
                // so we don't cycle forever
                if (localPreTicksCount == 0 || old == localPreTicksCount)
                {
                    localPreTicksCount = old;
                    tickCountChange = TickCountChange.NotChanged;
                }
            }
        }
        while (tickCountChange != TickCountChange.NotChanged);
        previousTickCount = localPreTicksCount;
    }

    /// <summary>
    /// Fills ternaryTicksInfo for each tick it handles, whether or not renderTicks is set, so tick
    /// positions exist even with lines hidden. Each line runs from createScreenPoint1 to
    /// createScreenPoint2; the size argument 1 is ignored by all three placements. Lines come from
    /// the pool and are added to the given collection.
    /// </summary>
    private void DoDrawTicks(
      double[] screenTicksX,
      ICollection<Geometry> lines, bool renderTicks)
    {
        ternaryTicksInfo = new TernaryTickInfo[screenTicks.Length];
        for (var i = 0; i < screenTicksX.Length; i++)
        {
            if (labels[i] is not null || DrawTicksOnEmptyLabels)
            {
                var screenTick = screenTicksX[i];
                var tickPoint1 = createScreenPoint1(screenTick);
                var tickPoint2 = createScreenPoint2(screenTick, 1);

                ternaryTicksInfo[i] = new(screenTick, tickPoint1.X, tickPoint1.Y);
                if (renderTicks)
                {
                    var l = lineGeomPool.GetOrCreate();
                    l.StartPoint = tickPoint1;
                    l.EndPoint = tickPoint2;
                    lines.Add(l);
                }
            }
        }
    }

    /// <summary>
    /// The screen coordinates of the two range ends, put in increasing order whichever way the
    /// transform runs.
    /// </summary>
    private double MinCoord
    {
        get
        {
            double min = ToScreen(VisibleRange.Min);
            double max = ToScreen(VisibleRange.Max);

            return Math.Min(min, max);
        }
    }

    private double MaxCoord
    {
        get
        {
            double min = ToScreen(VisibleRange.Min);
            double max = ToScreen(VisibleRange.Max);

            return Math.Max(min, max);
        }
    }

    /// <summary>
    /// Places each non-null label on the labels canvas at the outer end of its tick, plus the
    /// offsets. Labels near either end are pulled inward by EndTickAxisMarginPx and realigned.
    /// Labels whose final coordinate lies outside the range ends, or is NaN, stay off the canvas.
    /// </summary>
    private void DoDrawCommonLabels(double[] screenTicksX, Size renderSize)
    {
        labelsCanvas.Children.Clear();
        double min = MinCoord;
        double max = MaxCoord;
        var placement = AxisPlacement;
        var localLabels = labels;
        var localTicksX = ticks;
        var localMarginX = EndTickAxisMarginPx;

        // Closeness threshold for snapping to an end: half the average spacing per label. With
        // ends at 0 and 300 and five labels it is 30, so a tick at 12 snaps to the minimum end.
        double halfMaxCharWidth = (max - min) / localLabels.Length / 2;

        for (var i = 0; i < localTicksX.Length; i++)
        {
            var label = (FrameworkElement)localLabels[i];
            if (label != null)
            {
                label.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                var tick = screenTicksX[i];
                var coordinate = tick;

                label.HorizontalAlignment = HorizontalAlignment.Center;
                label.VerticalAlignment = VerticalAlignment.Center;
                label.Measure(renderSize);

                var labelSize = label.DesiredSize;

                // Near the minimum, the label moves to min plus the margin and is aligned Left on
                // the bottom axis and Top on the sides.
                if (Math.Abs(tick - min) < halfMaxCharWidth)
                {
                    coordinate = min + localMarginX;
                    if (placement == AxisPlacement.Bottom)
                    {
                        label.HorizontalAlignment = HorizontalAlignment.Left;
                    }
                    else
                    {
                        label.VerticalAlignment = VerticalAlignment.Top;
                    }
                }
                else if (Math.Abs(tick - max) < halfMaxCharWidth)
                {
                    // Near the maximum, the coordinate ends up as max minus the margin in both
                    // branches below, aligned Left on the bottom axis and Bottom on the sides.
                    coordinate = max - (getSize(labelSize) / 2) - localMarginX;
                    if (placement != AxisPlacement.Bottom)
                    {
                        label.VerticalAlignment = VerticalAlignment.Bottom;
                        coordinate = max - localMarginX;
                    }
                    else
                    {
                        label.HorizontalAlignment = HorizontalAlignment.Left;
                        coordinate = max - localMarginX;
                    }
                }

                // A snapped coordinate that lands outside the range ends, for example when the
                // margin exceeds the span, is skipped.
                if (coordinate < min || coordinate > max)
                {
                    continue;
                }

                if (coordinate.IsNaN())
                {
                    continue;
                }

                // The label sits at the outer tick point computed from the possibly snapped
                // coordinate, not from the tick itself.
                switch (placement)
                {
                    case AxisPlacement.Bottom:
                        var newPoint = GetRotatedScreenPoint2Bottom(coordinate);
                        Canvas.SetTop(label, newPoint.Y + TickVerticalOffset);
                        Canvas.SetLeft(label, newPoint.X + TickHorizontalOffset);
                        break;
                    case AxisPlacement.Left:
                        newPoint = GetRotatedScreenPoint2Left(coordinate);
                        Canvas.SetTop(label, newPoint.Y + TickVerticalOffset);
                        Canvas.SetLeft(label, newPoint.X + TickHorizontalOffset);
                        break;
                    case AxisPlacement.Right:
                        newPoint = GetRotatedScreenPoint2Right(coordinate);
                        Canvas.SetTop(label, newPoint.Y + TickVerticalOffset);
                        Canvas.SetLeft(label, newPoint.X + TickHorizontalOffset);
                        break;
                    default:
                        throw new NotSupportedException("Unexpected axis placement for ternary plot.");
                }

                labelsCanvas.Children.Add(label);
            }
        }
    }

    /// <summary>
    /// Measures the non-null labels, sorts them by screen position and compares each gap between
    /// neighbours with the label's size along the axis. A gap under 1.6 sizes ends the scan with
    /// Decreased. Gaps over 3 sizes are counted, and a count above half the label count (integer
    /// division) gives Increased; this check runs after the loop, so it can override Decreased.
    /// Labels 20 px long at 0, 100, 200 and 300 give three gaps over 60, and 3 &gt; 2 gives
    /// Increased.
    /// </summary>
    private TickCountChange CheckLabelsArrangement(UIElement[] labels, double[] ticks, Size renderSize)
    {
        var actualSizes = labels
              .Select((label, i) => (Label: label, Index: i))
              .Where(el => el.Label != null)
              .Select(el => (Label: el.Label, Tick: ticks[el.Index]))
              .ToList();

        actualSizes.ForEach(item => item.Label.Measure(renderSize));
        var screenPoints = actualSizes
          .Select(item => (X: ToScreen(item.Tick), Size: getSize(item.Label.DesiredSize)))
          .OrderBy(item => item.X)
          .ToArray();

        var result = TickCountChange.NotChanged;

        var emptyPlaceCounter = 0;
        for (var i = 0; i < screenPoints.Length - 1; i++)
        {
            var point1 = screenPoints[i];
            var point2 = screenPoints[i + 1];

            if (point1.X + (point1.Size * DecreaseRatio) > point2.X)
            {
                result = TickCountChange.Decreased;
                break;
            }
            else if (point1.X + (point1.Size * IncreaseRatio) < point2.X)
            {
                emptyPlaceCounter++;
            }
        }

        if (emptyPlaceCounter > screenPoints.Length / 2)
        {
            result = TickCountChange.Increased;
        }

        return result;
    }

    /// <summary>
    /// Lifts the value to a data point on x, converts it with the current transform and returns the
    /// screen x. The edge delegates treat that x as the distance along the axis.
    /// </summary>
    private double ToScreen(double value)
    {
        var screen = createDataPoint(value).DataToScreen(transform);
        return getCoordinate(screen);
    }

    /// <summary>
    /// The data rectangle spans Min to Max on both axes and the screen rectangle is the whole
    /// render area, so the visible range is mapped onto the control's size.
    /// </summary>
    private void InitTransform(Size newRenderSize)
    {
        var dataRect = CreateDataRect();
        transform = transform.WithRects(dataRect, new Rect(newRenderSize));
    }

    private Rect CreateDataRect()
    {
        var min = VisibleRange.Min;
        var max = VisibleRange.Max;
        return new Rect(new Point(min, min), new Point(max, max));
    }

    private static double Pythagoras(double x, double y) => Math.Sqrt((x * x) + (y * y));

    private static Point ConvertFromDataValueToPoint(double dataVal) => new(dataVal, 0);

    private double AxisRotationAngle
    {
        get
        {
            var rotation = AxisRotation;
            return MathHelper.DegreesToRadians(rotation);
        }
    }

    /// <summary>
    /// Builds a new ticks provider on the new list and requests a rebuild.
    /// </summary>
    private static void OnAxisValuesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
    {
        if (d is TernaryAxisControl ctrl)
        {
            ctrl.ticksProvider = new GenericLocationalTicksProvider<double, double>(args.NewValue as IList<double>, t => t);
            ctrl.UpdateUI();
        }
    }

    /// <summary>
    /// Requests a rebuild so that ticks and labels are placed at the new angle.
    /// </summary>
    private static void OnAxisRotationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
    {
        if (d is TernaryAxisControl ctrl)
        {
            ctrl.UpdateSizeGetters();
            ctrl.UpdateUI();
        }
    }

    /// <summary>
    /// Swaps in the delegates for the new placement; this throws for anything but Left, Right and
    /// Bottom.
    /// </summary>
    private static void OnAxisPlacementPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
    {
        if (d is TernaryAxisControl ctrl)
        {
            ctrl.UpdateSizeGetters();
            ctrl.UpdateUI();
        }
    }

    /// <summary>
    /// Regenerates the tick values as AxisValues.Count evenly spaced values from Min to Max, with
    /// the last value set to Max exactly so that summed steps cannot miss it. For 0..1 and five
    /// values the step is 0.25, giving 0, 0.25, 0.5, 0.75 and 1; with zero or one value the list
    /// holds only Max. The AxisValues list itself is left unchanged.
    /// </summary>
    private static void OnVisibleRangePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
    {
        if (d is TernaryAxisControl ctrl)
        {
            var axis = (Range<double>)args.NewValue;
            var collection = ctrl.AxisValues;
            if (collection is not null)
            {
                var count = collection.Count;
                var newCollection = new List<double>(count);
                var axisRange = axis.Max - axis.Min;
                var step = count > 1 ? axisRange / (count - 1) : axisRange;
                var axisMin = axis.Min;
                for (var i = 0; i < count - 1; i++)
                {
                    newCollection.Add(axisMin);
                    axisMin += step;
                }
                newCollection.Add(axis.Max);
                ctrl.ticksProvider = new GenericLocationalTicksProvider<double, double>(newCollection, t => t);
            }
            ctrl.UpdateUI();
        }
    }

    /// <summary>
    /// A new label provider captures the new format. A value that is not a string keeps the current
    /// provider and requests no rebuild.
    /// </summary>
    private static void OnStringFormatPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
    {
        if (d is TernaryAxisControl ctrl)
        {
            if (args.NewValue is string newFormat)
            {
                ctrl.labelProvider = new GenericLabelProvider<double>
                {
                    CustomFormatter = ti => string.Format(CultureInfo.CurrentCulture, newFormat, ti.Tick)
                };
                ctrl.UpdateUI();
            }
        }
    }

    /// <summary>
    /// The brush is applied when labels are created, and each rebuild creates labels again, so
    /// requesting a rebuild is enough.
    /// </summary>
    private static void OnTextBlockStrokePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
    {
        if (d is TernaryAxisControl ctrl)
        {
            ctrl.UpdateUI();
        }
    }
}
