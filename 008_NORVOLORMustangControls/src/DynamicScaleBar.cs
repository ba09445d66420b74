/*
 * Draws a linear scale, made of an axis line, minor and major ticks and optional numeric labels,
 * straight into the drawing context in OnRender, with no child elements. Every dependency property
 * is registered with AffectsRender, so changing any of them runs OnRender again. OnRender maps the
 * Minimum to Maximum range onto the control's width or height. It then asks DrawTick and DrawLabel
 * for drawing delegates that capture the orientation, flow, inversion and scale once, and hands
 * them to DrawTicks or DrawTicksThroughOrigin, which only step through values and call the
 * delegates. Minor ticks are drawn first and major ticks after, so major marks and labels paint
 * over minor ones at shared values.
 */
namespace NORVOLOR.Mustang.Controls;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NORVOLOR.Mustang.Common;

/// <summary>
/// Scale bar control.
/// </summary>
public class DynamicScaleBar : Control
{
    #region Dependency Properties: Basic

    /// <summary>
    /// The minimum property.
    /// </summary>
    public static readonly DependencyProperty MinimumProperty =
        DependencyProperty.Register("Minimum", typeof(double), typeof(DynamicScaleBar),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// The maximum property. 
    /// </summary>
    public static readonly DependencyProperty MaximumProperty =
        DependencyProperty.Register("Maximum", typeof(double), typeof(DynamicScaleBar),
            new FrameworkPropertyMetadata(10.0, FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// The minor tick size property. 
    /// </summary>
    public static readonly DependencyProperty MinorTickSizeProperty =
        DependencyProperty.Register("MinorTickSize", typeof(double), typeof(DynamicScaleBar),
            new FrameworkPropertyMetadata(0.2, FrameworkPropertyMetadataOptions.AffectsRender));
    
    /// <summary>
    /// The major tick size property. 
    /// </summary>
    public static readonly DependencyProperty MajorTickSizeProperty =
        DependencyProperty.Register("MajorTickSize", typeof(double), typeof(DynamicScaleBar),
            new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// The major tick separation property. 
    /// </summary>
    public static readonly DependencyProperty MajorTickSeparationProperty =
        DependencyProperty.Register("MajorTickSeparation", typeof(double), typeof(DynamicScaleBar),
            new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// The minor tick separation property.
    /// </summary>
    public static readonly DependencyProperty MinorTickSeparationProperty =
        DependencyProperty.Register("MinorTickSeparation", typeof(double), typeof(DynamicScaleBar),
            new FrameworkPropertyMetadata(0.1, FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// The orientation property. 
    /// </summary>
    public static readonly DependencyProperty OrientationProperty =
        DependencyProperty.Register("Orientation", typeof(Orientation), typeof(DynamicScaleBar),
            new FrameworkPropertyMetadata(Orientation.Horizontal, FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// The flow property.
    /// </summary>
    public static readonly DependencyProperty FlowProperty =
        DependencyProperty.Register("Flow", typeof(FlowDirection), typeof(DynamicScaleBar),
            new FrameworkPropertyMetadata(FlowDirection.LeftToRight, FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// The invert ticks property. 
    /// </summary>
    public static readonly DependencyProperty InvertTicksProperty =
        DependencyProperty.Register("InvertTicks", typeof(bool), typeof(DynamicScaleBar),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// The show major ticks property.
    /// </summary>
    public static readonly DependencyProperty ShowMajorTicksProperty =
        DependencyProperty.Register("ShowMajorTicks", typeof(bool), typeof(DynamicScaleBar),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));
   
    /// <summary>
    /// The label major ticks property.
    /// </summary>
    public static readonly DependencyProperty LabelMajorTicksProperty =
        DependencyProperty.Register("LabelMajorTicks", typeof(bool), typeof(DynamicScaleBar),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// The label minor ticks property.
    /// </summary>
    public static readonly DependencyProperty LabelMinorTicksProperty =
        DependencyProperty.Register("LabelMinorTicks", typeof(bool), typeof(DynamicScaleBar),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// The origin property.
    /// </summary>
    public static readonly DependencyProperty OriginProperty =
        DependencyProperty.Register("Origin", typeof(double), typeof(DynamicScaleBar),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// The centre on origin property.
    /// </summary>
    public static readonly DependencyProperty CentreOnOriginProperty =
        DependencyProperty.Register("CentreOnOrigin", typeof(bool), typeof(DynamicScaleBar),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// The major tick label offset.
    /// </summary>
    public static readonly DependencyProperty MajorTickLabelOffsetProperty =
        DependencyProperty.Register("MajorTickLabelOffset", typeof(Point), typeof(DynamicScaleBar),
            new FrameworkPropertyMetadata(new Point(0.0, 0.0), FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// The major tick label font size.
    /// </summary>
    public static readonly DependencyProperty MajorTickLabelFontSizeProperty =
        DependencyProperty.Register("MajorTickLabelFontSize", typeof(double), typeof(DynamicScaleBar),
            new FrameworkPropertyMetadata(10.0, FrameworkPropertyMetadataOptions.AffectsRender));
    
    /// <summary>
    /// The minor tick label offset.
    /// </summary>
    public static readonly DependencyProperty MinorTickLabelOffsetProperty =
        DependencyProperty.Register("MinorTickLabelOffset", typeof(Point), typeof(DynamicScaleBar),
            new FrameworkPropertyMetadata(new Point(0.0, 0.0), FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// The minor tick label font size.
    /// </summary>
    public static readonly DependencyProperty MinorTickLabelFontSizeProperty =
        DependencyProperty.Register("MinorTickLabelFontSize", typeof(double), typeof(DynamicScaleBar),
            new FrameworkPropertyMetadata(10.0, FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// The tick label format.
    /// </summary>
    public static readonly DependencyProperty TickLabelFormatProperty =
        DependencyProperty.Register("TickLabelFormat", typeof(string), typeof(DynamicScaleBar),
            new FrameworkPropertyMetadata("F1", FrameworkPropertyMetadataOptions.AffectsRender));

    #endregion

    /// <summary>
    /// Points the default style lookup at this type instead of Control, so a theme style keyed to
    /// DynamicScaleBar is the one applied.
    /// </summary>
    static DynamicScaleBar()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(DynamicScaleBar), new FrameworkPropertyMetadata(typeof(DynamicScaleBar)));
    }

    #region Properties

    /// <summary>
    /// Gets or sets the minimum.
    /// </summary>
    /// <value>
    /// The minimum.
    /// </value>
    public double Minimum
    {
        // OnRender draws nothing at all, not even the axis, unless this is strictly below Maximum.
        get => (double)this.GetValue(MinimumProperty);
        set => this.SetValue(MinimumProperty, value);
    }

    /// <summary>
    /// Gets or sets the maximum.
    /// </summary>
    /// <value>
    /// The maximum.
    /// </value>
    public double Maximum
    {
        get => (double)this.GetValue(MaximumProperty);
        set => this.SetValue(MaximumProperty, value);
    }

    /// <summary>
    /// Gets or sets the size of the minor tick.
    /// </summary>
    /// <value>
    /// The size of the minor tick.
    /// </value>
    public double MinorTickSize
    {
        // Passed straight to DrawTick as a line length in drawing units; it is not multiplied by
        // the value-to-pixel scale, so ticks keep the same length whatever the range is.
        get => (double)this.GetValue(MinorTickSizeProperty);
        set => this.SetValue(MinorTickSizeProperty, value);
    }

    /// <summary>
    /// Gets or sets the size of the major tick.
    /// </summary>
    /// <value>
    /// The size of the major tick.
    /// </value>
    public double MajorTickSize
    {
        get => (double)this.GetValue(MajorTickSizeProperty);
        set => this.SetValue(MajorTickSizeProperty, value);
    }

    /// <summary>
    /// Gets or sets the major tick separation.
    /// </summary>
    /// <value>
    /// The major tick separation.
    /// </value>
    public double MajorTickSeparation
    {
        // Spacing between major ticks in value units. A value of zero or less makes DrawTicks skip
        // every major tick and label.
        get => (double)this.GetValue(MajorTickSeparationProperty);
        set => this.SetValue(MajorTickSeparationProperty, value);
    }

    /// <summary>
    /// Gets or sets the minor tick separation.
    /// </summary>
    /// <value>
    /// The minor tick separation.
    /// </value>
    public double MinorTickSeparation
    {
        // Spacing between minor ticks in value units. A value of zero or less makes DrawTicks skip
        // every minor tick and label.
        get => (double)this.GetValue(MinorTickSeparationProperty);
        set => this.SetValue(MinorTickSeparationProperty, value);
    }

    /// <summary>
    /// Gets or sets the orientation.
    /// </summary>
    /// <value>
    /// The orientation.
    /// </value>
    public Orientation Orientation
    {
        // Chooses whether ActualWidth or ActualHeight is spread over the value range; the other
        // dimension is not read.
        get => (Orientation)this.GetValue(OrientationProperty);
        set => this.SetValue(OrientationProperty, value);
    }

    /// <summary>
    /// Gets or sets the flow.
    /// </summary>
    /// <value>
    /// The flow.
    /// </value>
    public FlowDirection Flow
    {
        // OnRender reads this property, not the inherited FlowDirection, to decide whether Minimum
        // sits at the start or the far end of the axis.
        get => (FlowDirection)this.GetValue(FlowProperty);
        set => this.SetValue(FlowProperty, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="DynamicScaleBar"/> has invert ticks.
    /// </summary>
    /// <value>
    ///   <c>true</c> if invert ticks; otherwise, <c>false</c>.
    /// </value>
    public bool InvertTicks
    {
        // Moves ticks to the other side of the axis, and mirrors the offset that places labels
        // across the axis so labels follow the ticks.
        get => (bool)this.GetValue(InvertTicksProperty);
        set => this.SetValue(InvertTicksProperty, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether [show major ticks].
    /// </summary>
    /// <value>
    ///   <c>true</c> if [show major ticks]; otherwise, <c>false</c>.
    /// </value>
    public bool ShowMajorTicks
    {
        // Only controls major ticks and their labels; minor ticks are drawn regardless.
        get => (bool)this.GetValue(ShowMajorTicksProperty);
        set => this.SetValue(ShowMajorTicksProperty, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether [label major ticks].
    /// </summary>
    /// <value>
    ///   <c>true</c> if [label major ticks]; otherwise, <c>false</c>.
    /// </value>
    public bool LabelMajorTicks
    {
        // Has no visible effect while ShowMajorTicks is false, because the major label delegate is
        // then never called.
        get => (bool)this.GetValue(LabelMajorTicksProperty);
        set => this.SetValue(LabelMajorTicksProperty, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether [label minor ticks].
    /// </summary>
    /// <value>
    ///   <c>true</c> if [label minor ticks]; otherwise, <c>false</c>.
    /// </value>
    public bool LabelMinorTicks
    {
        get => (bool)this.GetValue(LabelMinorTicksProperty);
        set => this.SetValue(LabelMinorTicksProperty, value);
    }

    /// <summary>
    /// Gets or sets the origin.
    /// </summary>
    /// <value>
    /// The origin.
    /// </value>
    public double Origin
    {
        // Read only when CentreOnOrigin is true, and used only if it lies strictly between Minimum
        // and Maximum.
        get => (double)this.GetValue(OriginProperty);
        set => this.SetValue(OriginProperty, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether [centre on origin].
    /// </summary>
    /// <value>
    ///   <c>true</c> if [centre on origin]; otherwise, <c>false</c>.
    /// </value>
    public bool CentreOnOrigin
    {
        // When true, ticks are laid out outward from Origin instead of upward from Minimum, and
        // nothing but the axis is drawn if Origin is not strictly inside the range.
        get => (bool)this.GetValue(CentreOnOriginProperty);
        set => this.SetValue(CentreOnOriginProperty, value);
    }

    /// <summary>
    /// Gets or sets the major tick label offset.
    /// </summary>
    /// <value>
    /// The major tick label offset.
    /// </value>
    public Point MajorTickLabelOffset
    {
        // For a horizontal scale X shifts labels along the axis and Y across it; for a vertical
        // scale X is applied across the axis, negated, and Y along it.
        get => (Point)this.GetValue(MajorTickLabelOffsetProperty);
        set => this.SetValue(MajorTickLabelOffsetProperty, value);
    }

    /// <summary>
    /// Gets or sets the size of the major tick label font.
    /// </summary>
    /// <value>
    /// The size of the major tick label font.
    /// </value>
    public double MajorTickLabelFontSize
    {
        get => (double)this.GetValue(MajorTickLabelFontSizeProperty);
        set => this.SetValue(MajorTickLabelFontSizeProperty, value);
    }

    /// <summary>
    /// Gets or sets the minor tick label offset.
    /// </summary>
    /// <value>
    /// The minor tick label offset.
    /// </value>
    public Point MinorTickLabelOffset
    {
        get => (Point)this.GetValue(MinorTickLabelOffsetProperty);
        set => this.SetValue(MinorTickLabelOffsetProperty, value);
    }

    /// <summary>
    /// Gets or sets the size of the minor tick label font.
    /// </summary>
    /// <value>
    /// The size of the minor tick label font.
    /// </value>
    public double MinorTickLabelFontSize
    {
        get => (double)this.GetValue(MinorTickLabelFontSizeProperty);
        set => this.SetValue(MinorTickLabelFontSizeProperty, value);
    }

    /// <summary>
    /// Gets or sets the tick label format.
    /// </summary>
    /// <value>
    /// The tick label format.
    /// </value>
    public string TickLabelFormat
    {
        // Standard numeric format string applied to each tick value with the current culture; the
        // default F1 turns 2.5 into 2.5, using the culture's decimal separator.
        get => (string)this.GetValue(TickLabelFormatProperty);
        set => this.SetValue(TickLabelFormatProperty, value);
    }

    #endregion

    #region Overrides

    /// <inheritdoc />
    protected override void OnRender(DrawingContext drawingContext)
    {
        // Properties are copied into locals here and captured by the delegates built below, so the
        // whole render uses one consistent set of values.
        var min = this.Minimum;
        var max = this.Maximum;

        // Requiring Minimum below Maximum also keeps the scale division below from dividing by
        // zero or producing a negative scale.
        if (min < max)
        {
            // The pen is frozen below when it can be, as it must never be mutated.
            var w = this.ActualWidth;
            var h = this.ActualHeight;

            var orient = this.Orientation;
            var flow = this.Flow;

            var invert = this.InvertTicks;

            // The pixel length of the axis: width for horizontal scales, height for vertical ones.
            var max_size = orient == Orientation.Horizontal ? w : h;

            if (max - min > 0)
            {
                var range = new Range<double>(min, max);

                // Pixels per value unit. For example, Minimum 2 and Maximum 12 on a horizontal bar
                // 200 wide give scale 20.
                var scale = max_size / (range.Max - range.Min);
                // Pixel position of Minimum before shifting. Positions are computed as scale * val
                // - offset, so with the numbers above the values 2, 7 and 12 map to 0, 100 and
                // 200.
                var offset = min * scale;

                // Foreground serves as both the pen brush for the axis and ticks and the brush for
                // the label text.
                var scaleColour = this.Foreground;

                var doMajorTicks = this.ShowMajorTicks;

                var scalePen = new Pen(scaleColour, 1);

                // A pen whose brush cannot be frozen, such as an animated brush, stays unfrozen
                // and is still used.
                if (scalePen.CanFreeze)
                {
                    scalePen.Freeze();
                }

                // The axis runs from (0,0) for the full pixel length, so it lies along the top
                // edge of a horizontal scale or the left edge of a vertical one.
                DrawAxis(drawingContext, scalePen, orient, max_size);

                var format = this.TickLabelFormat;

                var minorTickSeparation = this.MinorTickSeparation;
                var minorTickSize = this.MinorTickSize;
                var minorTickLabelFontSize = this.MinorTickLabelFontSize;
                var minorTickLabelOffset = this.MinorTickLabelOffset;
                var labelMinorTicks = this.LabelMinorTicks;

                // The minor and major tick delegates differ only in tick length; position and
                // direction rules are shared.
                var minorDrawTick = DrawTick(
                    orient,
                    flow,
                    invert,
                    scale,
                    offset,
                    max_size,
                    scalePen,
                    minorTickSize);

                // When LabelMinorTicks is false this returns a delegate that does nothing, so the
                // tick loops can call it without checking.
                var minorDrawLabel = DrawLabel(
                    orient,
                    flow,
                    invert,
                    scale,
                    offset,
                    max_size,
                    scaleColour,
                    minorTickLabelOffset,
                    minorTickLabelFontSize,
                    labelMinorTicks,
                    format);

                // Major settings are gathered the same way as minor ones, so both sets of
                // delegates use the same scale and offset.
                var majorTickSeparation = this.MajorTickSeparation;
                var majorTickSize = this.MajorTickSize;
                var majorTickLabelFontSize = this.MajorTickLabelFontSize;
                var majorTickLabelOffset = this.MajorTickLabelOffset;
                var labelMajorTicks = this.LabelMajorTicks;

                var majorDrawTick = DrawTick(
                    orient,
                    flow,
                    invert,
                    scale,
                    offset,
                    max_size,
                    scalePen,
                    majorTickSize);

                var majorDrawLabel = DrawLabel(
                    orient,
                    flow,
                    invert,
                    scale,
                    offset,
                    max_size,
                    scaleColour,
                    majorTickLabelOffset,
                    majorTickLabelFontSize,
                    labelMajorTicks,
                    format);

                var centreOnOrigin = this.CentreOnOrigin;

                if (centreOnOrigin)
                {
                    var origin = this.Origin;

                    // The bounds are strict, so an Origin equal to Minimum or Maximum also leaves
                    // only the axis drawn.
                    if (origin > min && origin < max)
                    {
                        // Distances in value units from the origin to each end of the range, used
                        // to count how many whole separations fit on each side.
                        var negativeSpan = origin - min;
                        var positiveSpan = max - origin;

                        DrawTicksThroughOrigin(
                            drawingContext,
                            minorDrawTick,
                            minorDrawLabel,
                            origin,
                            negativeSpan,
                            positiveSpan,
                            minorTickSeparation);

                        // Major ticks follow minor ones so they paint over minor ticks at the same
                        // positions.
                        if (doMajorTicks)
                        {
                            DrawTicksThroughOrigin(
                                drawingContext,
                                majorDrawTick,
                                majorDrawLabel,
                                origin,
                                negativeSpan,
                                positiveSpan,
                                majorTickSeparation);
                        }
                    }
                }
                else
                {
                    // Ticks count up from Minimum itself, not from multiples of the separation.
                    // With Minimum 0.05 and separation 0.1, minor ticks fall at 0.05, 0.15, 0.25
                    // and so on.
                    DrawTicks(
                        drawingContext,
                        minorDrawTick,
                        minorDrawLabel,
                        range,
                        minorTickSeparation);

                    if (doMajorTicks)
                    {
                        DrawTicks(
                            drawingContext,
                            majorDrawTick,
                            majorDrawLabel,
                            range,
                            majorTickSeparation);
                    }
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Places ticks at origin plus or minus whole multiples of the separation, so the origin always
    /// carries a tick. Example: Minimum -1.05, Maximum 2, Origin 0 and separation 0.5 give negative
    /// span 1.05, which holds 2 steps, so the range is -1 to 0; positive span 2 holds 4 steps, so
    /// the range is 0 to 2.
    /// </summary>
    private static void DrawTicksThroughOrigin(
        DrawingContext drawingContext,
        Action<DrawingContext, double> tick,
        Action<DrawingContext, double> label,
        double origin,
        double negativeSpan,
        double positiveSpan,
        double tickSeparation)
    {
        // The int cast truncates, so a part-step left at either end gets no tick and no tick falls
        // outside the range.
        var iPositiveTicks = (int)(positiveSpan / tickSeparation);
        var iNegativeTicks = (int)(negativeSpan / tickSeparation);

        // Both ranges include the origin, so its tick and label are drawn once by each of the two
        // calls below.
        var negativeRange = new Range<double>(origin - (iNegativeTicks * tickSeparation), origin);
        var positiveRange = new Range<double>(origin, origin + (iPositiveTicks * tickSeparation));

        DrawTicks(drawingContext, tick, label, negativeRange, tickSeparation);
        DrawTicks(drawingContext, tick, label, positiveRange, tickSeparation);
    }

    /// <summary>
    /// Draws a tick and a label at range.Min and at every separation step up to range.Max. The
    /// range's own Min and Max are used as given, so in the origin case ticks start on the origin
    /// grid rather than at Minimum.
    /// </summary>
    private static void DrawTicks(
        DrawingContext drawingContext,
        Action<DrawingContext, double> tick,
        Action<DrawingContext, double> label,
        Range<double> range,
        double tickSeparation)
    {
        // A separation of zero or less draws nothing, which avoids a division by zero and a loop
        // whose value would never advance.
        if (tickSeparation > 0)
        {
            // Single precision absorbs floating error in the span so the last tick at range.Max is
            // not lost, and the floor keeps every tick within range.Max. Example: span 1 with
            // separation 0.1 gives 10 steps plus the first tick, 11 ticks.
            var iTicks = (int)Math.Floor((float)((range.Max - range.Min) / tickSeparation)) + 1;

            for (var i = 0; i < iTicks; i++)
            {
                // Each value is derived from the index instead of added onto the previous one, so
                // rounding error does not build up across many ticks.
                var val = range.Min + (i * tickSeparation);

                // The label is drawn after its tick, so text paints over the tick line where they
                // overlap.
                tick(drawingContext, val);
                label(drawingContext, val);
            }
        }
    }

    /// <summary>
    /// Draws the axis line from (0,0), scaledMax pixels long, along x for horizontal and along y
    /// for vertical.
    /// </summary>
    private static void DrawAxis(
        DrawingContext drawingContext,
        Pen pen,
        Orientation orientation,
        double scaledMax)
    {
        switch (orientation)
        {
            case Orientation.Horizontal:
                drawingContext.DrawLine(pen, new Point(0, 0), new Point(scaledMax, 0));
                break;
            case Orientation.Vertical:
                drawingContext.DrawLine(pen, new Point(0, 0), new Point(0, scaledMax));
                break;
        }
    }

    /// <summary>
    /// Returns a delegate that turns a value into a line tickSize long, drawn at right angles to
    /// the axis from the axis outward. scaledMin is the pixel offset of Minimum and scaledMax is
    /// the axis length, both from OnRender.
    /// </summary>
    private static Action<DrawingContext, double> DrawTick(Orientation orientation, FlowDirection flow, bool invertTicks, double scale, double scaledMin, double scaledMax, Pen pen, double tickSize)
    {
        Action<DrawingContext, double> tick = null;

        switch (orientation)
        {
            case Orientation.Horizontal:
                switch (flow)
                {
                    // Minimum maps to the left edge. Ticks run from the axis toward positive y,
                    // down the control, and InvertTicks sends them toward negative y.
                    case FlowDirection.LeftToRight:
                        // Flipped
                        if (invertTicks)
                        {
                            tick = (drawingContext, val) => drawingContext.DrawLine(pen, new Point((scale * val) - scaledMin, 0), new Point((scale * val) - scaledMin, -tickSize));
                        }
                        else
                        {
                            tick = (drawingContext, val) => drawingContext.DrawLine(pen, new Point((scale * val) - scaledMin, 0), new Point((scale * val) - scaledMin, tickSize));
                        }

                        break;
                    // Mirrors the left-to-right position so Minimum lands at the right edge. With
                    // the OnRender numbers (scale 20, offset 40, length 200), value 2 gives 200 -
                    // 40 + 40 = 200 and value 12 gives 0.
                    case FlowDirection.RightToLeft:
                        // Flipped
                        if (invertTicks)
                        {
                            tick = (drawingContext, val) => drawingContext.DrawLine(pen, new Point(scaledMax - (scale * val) + scaledMin, 0), new Point(scaledMax - (scale * val) + scaledMin, -tickSize));
                        }
                        else
                        {
                            tick = (drawingContext, val) => drawingContext.DrawLine(pen, new Point(scaledMax - (scale * val) + scaledMin, 0), new Point(scaledMax - (scale * val) + scaledMin, tickSize));
                        }

                        break;
                }

                break;
            case Orientation.Vertical:
                switch (flow)
                {
                    // Minimum maps to the top edge. Unlike the horizontal case, ticks without
                    // InvertTicks run toward negative x, to the left of the axis, and inverted
                    // ticks run right.
                    case FlowDirection.LeftToRight:
                        if (invertTicks)
                        {
                            // Flipped
                            tick = (drawingContext, val) => drawingContext.DrawLine(pen, new Point(0, scale * val - scaledMin), new Point(tickSize, (scale * val) - scaledMin));
                        }
                        else
                        {
                            tick = (drawingContext, val) => drawingContext.DrawLine(pen, new Point(0, scale * val - scaledMin), new Point(-tickSize, (scale * val) - scaledMin));
                        }

                        break;
                    // Uses the same mirroring as the horizontal right-to-left case, so Minimum
                    // lands at the bottom edge.
                    case FlowDirection.RightToLeft:
                        if (invertTicks)
                        {
                            // Flipped
                            tick = (drawingContext, val) => drawingContext.DrawLine(pen, new Point(0, scaledMax - (scale * val) + scaledMin), new Point(tickSize, scaledMax - (scale * val) + scaledMin));
                        }
                        else
                        {
                            tick = (drawingContext, val) => drawingContext.DrawLine(pen, new Point(0, scaledMax - (scale * val) + scaledMin), new Point(-tickSize, scaledMax - (scale * val) + scaledMin));
                        }

                        break;
                }

                break;
        }

        return tick;
    }

    /// <summary>
    /// Returns a delegate that formats a value and draws it at the tick's position plus the label
    /// offset, or a delegate that does nothing when doLabel is false.
    /// </summary>
    private static Action<DrawingContext, double> DrawLabel(Orientation orientation, FlowDirection flow, bool invertTicks, double scale, double scaledMin, double scaledMax, Brush brush, Point labelOffset, double fontSize, bool doLabel, string labelFormat)
    {
        Action<DrawingContext, double> drawLabel = (drawingContext, val) => { };

        if (doLabel)
        {
            // Builds a new FormattedText for each value on every render, using a fixed typeface
            // rather than the control's font properties and a pixels-per-dip of 1.
            Func<double, FormattedText> generateText = (val) =>
            {
                var formatted = string.Empty;
                // The number is formatted with the current culture, so separators follow the
                // user's settings, while the FormattedText itself is given the invariant culture.
                formatted = val.ToString(labelFormat, System.Globalization.CultureInfo.CurrentCulture);

                var formattedText = new FormattedText(
                                               formatted,
                                               System.Globalization.CultureInfo.InvariantCulture,
                                               FlowDirection.LeftToRight,
                                               new Typeface("Segoe UI"),
                                               fontSize,
                                               brush,
                                               1);

                // Center alignment on unbounded text centres the label horizontally on the point
                // passed to DrawText instead of starting it there.
                formattedText.TextAlignment = TextAlignment.Center;

                return formattedText;
            };

            switch (orientation)
            {
                case Orientation.Horizontal:
                    switch (flow)
                    {
                        case FlowDirection.LeftToRight:
                            drawLabel = (drawingContext, val) =>
                            {
                                var formattedText = generateText(val);
                                // Uses the same x mapping as the left-to-right horizontal ticks,
                                // plus the X offset along the axis.
                                var x = (scale * val) - scaledMin + labelOffset.X;
                                var y = labelOffset.Y;

                                // Negating Y moves labels to negative y, the side where inverted
                                // ticks go.
                                if (invertTicks)
                                {
                                    y = -y;
                                }

                                drawingContext.DrawText(formattedText, new Point(x, y));
                            };

                            break;
                        case FlowDirection.RightToLeft:
                            drawLabel = (drawingContext, val) =>
                            {
                                var formattedText = generateText(val);
                                // Uses the same mirrored x as the right-to-left horizontal ticks,
                                // so each label follows its tick.
                                var x = scaledMax - (scale * val) + scaledMin + labelOffset.X;
                                var y = labelOffset.Y;

                                if (invertTicks)
                                {
                                    y = -y;
                                }

                                drawingContext.DrawText(formattedText, new Point(x, y));
                            };

                            break;
                    }

                    break;
                case Orientation.Vertical:
                    switch (flow)
                    {
                        case FlowDirection.LeftToRight:
                            drawLabel = (drawingContext, val) =>
                            {
                                var formattedText = generateText(val);
                                // X is negated, so a positive X offset puts labels left of the
                                // axis, on the side of non-inverted vertical ticks; inverting
                                // flips it back to the right.
                                var x = -labelOffset.X;
                                var y = (scale * val) - scaledMin + labelOffset.Y;

                                if (invertTicks)
                                {
                                    x = -x;
                                }

                                drawingContext.DrawText(formattedText, new Point(x, y));
                            };

                            break;
                        case FlowDirection.RightToLeft:
                            drawLabel = (drawingContext, val) =>
                            {
                                var formattedText = generateText(val);
                                var x = -labelOffset.X;
                                // Uses the mirrored y of the right-to-left vertical ticks, so
                                // Minimum's label sits at the bottom edge.
                                var y = scaledMax - (scale * val) + scaledMin + labelOffset.Y;

                                if (invertTicks)
                                {
                                    x = -x;
                                }

                                drawingContext.DrawText(formattedText, new Point(x, y));
                            };

                            break;
                    }

                    break;
            }
        }

        return drawLabel;
    }
}
