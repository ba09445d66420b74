/*
 * A templated WPF chart control that exposes its settings as dependency properties for XAML
 * binding. These cover axis limits and titles, colors, the data source, the range collection, the
 * selected range, interaction switches and a create command. When the template is applied, the
 * control looks up the DataGraph part named PART_Chart, keeps it, and raises TemplateApplied.
 * Graph, ResetScales and RenderBitmapSource then act on that chart and its on-screen bounds. In
 * this class's own code, only the four axis limits and Data are read or written; the other
 * properties have no change callbacks and affect nothing here.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using NORVOLOR.Mustang.Data;
using NORVOLOR.Mustang.Utilities;
namespace NORVOLOR.Mustang.Controls
{
  public class VerticalRangeSelectionGraph : Control, IGraphHost, IRenderable
  {
    /// <summary>
    /// The four axis-limit properties bind two-way by default, so a template binding that moves
    /// them updates the bound source too.
    /// </summary>
    public static readonly DependencyProperty XAxisMinProperty;
    public static readonly DependencyProperty XAxisMaxProperty;
    public static readonly DependencyProperty YAxisMinProperty;
    public static readonly DependencyProperty YAxisMaxProperty;
    public static readonly DependencyProperty CanUserInteractProperty;
    public static readonly DependencyProperty BarFillProperty;
    public static readonly DependencyProperty BarStrokeProperty;
    public static readonly DependencyProperty AxisTicksStrokeProperty;
    public static readonly DependencyProperty GridLinesStrokeProperty;
    public static readonly DependencyProperty AxisTextStrokeProperty;
    public static readonly DependencyProperty VerticalRangesProperty;
    public static readonly DependencyProperty RangeCreatedCommandProperty;
    /// <summary>
    /// Binds two-way by default, so a selection made in the chart flows back to the bound view
    /// model.
    /// </summary>
    public static readonly DependencyProperty SelectedRangeProperty;
    public static readonly DependencyProperty AreaFillProperty;
    public static readonly DependencyProperty DataProperty;
    public static readonly DependencyProperty CanCreateRangesProperty;
    public static readonly DependencyProperty EnableRangeSelectionProperty;
    public static readonly DependencyProperty CanInteractWithRangesProperty;
    public static readonly DependencyProperty RangeHoverCursorProperty;
    public static readonly DependencyProperty XAxisTitleProperty;
    public static readonly DependencyProperty YAxisTitleProperty;

    /// <summary>
    /// Every property is registered here in the static constructor, so each field is set before any
    /// instance exists.
    /// </summary>
    static VerticalRangeSelectionGraph()
    {
      XAxisMinProperty =
        DependencyProperty.Register("XAxisMin", typeof(double), typeof(VerticalRangeSelectionGraph),
                                    new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
      XAxisMaxProperty =
        DependencyProperty.Register("XAxisMax", typeof(double), typeof(VerticalRangeSelectionGraph),
                                    new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
      YAxisMinProperty =
        DependencyProperty.Register("YAxisMin", typeof(double), typeof(VerticalRangeSelectionGraph),
                                    new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
      YAxisMaxProperty =
        DependencyProperty.Register("YAxisMax", typeof(double), typeof(VerticalRangeSelectionGraph),
                                    new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
      CanUserInteractProperty =
        DependencyProperty.Register("CanUserInteract", typeof(bool), typeof(VerticalRangeSelectionGraph),
                                    new PropertyMetadata(true));
      // Color properties registered with PropertyMetadata() default to the default Color value
      // until set.
      BarFillProperty =
        DependencyProperty.Register("BarFill", typeof(Color), typeof(VerticalRangeSelectionGraph),
                                    new PropertyMetadata());
      BarStrokeProperty =
        DependencyProperty.Register("BarStroke", typeof(Color), typeof(VerticalRangeSelectionGraph),
                                    new PropertyMetadata());
      AxisTicksStrokeProperty =
        DependencyProperty.Register("AxisTicksStroke", typeof(Color), typeof(VerticalRangeSelectionGraph),
                                    new PropertyMetadata());
      XAxisTitleProperty =
        DependencyProperty.Register("XAxisTitle", typeof(string), typeof(VerticalRangeSelectionGraph),
                                    new PropertyMetadata(null));
      YAxisTitleProperty =
        DependencyProperty.Register("YAxisTitle", typeof(string), typeof(VerticalRangeSelectionGraph),
                                    new PropertyMetadata(null));
      GridLinesStrokeProperty =
        DependencyProperty.Register("GridLinesStroke", typeof(Color), typeof(VerticalRangeSelectionGraph),
                                    new PropertyMetadata());
      AxisTextStrokeProperty =
        DependencyProperty.Register("AxisTextStroke", typeof(Color), typeof(VerticalRangeSelectionGraph),
                                    new PropertyMetadata());
      // Typed as object, so any collection or value is accepted; nothing in this class checks its
      // type.
      VerticalRangesProperty =
        DependencyProperty.Register("VerticalRanges", typeof(object), typeof(VerticalRangeSelectionGraph),
                                    new PropertyMetadata(null));
      RangeCreatedCommandProperty =
        DependencyProperty.Register("RangeCreatedCommand", typeof(ICommand), typeof(VerticalRangeSelectionGraph),
                                    new PropertyMetadata(null));
      SelectedRangeProperty =
        DependencyProperty.Register("SelectedRange", typeof(ISelectableRange), typeof(VerticalRangeSelectionGraph),
                                    new FrameworkPropertyMetadata(null,
                                                                  FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
      AreaFillProperty =
        DependencyProperty.Register("AreaFill", typeof(Color), typeof(VerticalRangeSelectionGraph),
                                    new PropertyMetadata());
      DataProperty =
        DependencyProperty.Register("Data", typeof(IPointDataSource), typeof(VerticalRangeSelectionGraph),
                                    new PropertyMetadata(null));
      // The three interaction switches all default to true.
      CanCreateRangesProperty =
        DependencyProperty.Register("CanCreateRanges", typeof(bool), typeof(VerticalRangeSelectionGraph),
                                    new FrameworkPropertyMetadata(true));
      EnableRangeSelectionProperty =
        DependencyProperty.Register("EnableRangeSelection", typeof(bool), typeof(VerticalRangeSelectionGraph),
                                    new FrameworkPropertyMetadata(true));
      CanInteractWithRangesProperty =
        DependencyProperty.Register("CanInteractWithRanges", typeof(bool), typeof(VerticalRangeSelectionGraph),
                                    new FrameworkPropertyMetadata(true));
      RangeHoverCursorProperty =
        DependencyProperty.Register("RangeHoverCursor", typeof(Cursor), typeof(VerticalRangeSelectionGraph),
                                    new PropertyMetadata(null));

      // Makes WPF look up the implicit style keyed by this type, which must supply the template
      // that contains PART_Chart.
      DefaultStyleKeyProperty.OverrideMetadata(typeof(VerticalRangeSelectionGraph),
                                               new FrameworkPropertyMetadata(typeof(VerticalRangeSelectionGraph)));
    }

    public Color GridLinesStroke
    {
      get => (Color) GetValue(GridLinesStrokeProperty);
      set => SetValue(GridLinesStrokeProperty, value);
    }

    public Color AxisTextStroke
    {
      get => (Color) GetValue(AxisTextStrokeProperty);
      set => SetValue(AxisTextStrokeProperty, value);
    }

    public string XAxisTitle
    {
      get => (string) GetValue(XAxisTitleProperty);
      set => SetValue(XAxisTitleProperty, value);
    }

    public string YAxisTitle
    {
      get => (string) GetValue(YAxisTitleProperty);
      set => SetValue(YAxisTitleProperty, value);
    }

    public double XAxisMin
    {
      get => (double) GetValue(XAxisMinProperty);
      set => SetValue(XAxisMinProperty, value);
    }

    public double XAxisMax
    {
      get => (double) GetValue(XAxisMaxProperty);
      set => SetValue(XAxisMaxProperty, value);
    }

    public double YAxisMax
    {
      get => (double) GetValue(YAxisMaxProperty);
      set => SetValue(YAxisMaxProperty, value);
    }

    public double YAxisMin
    {
      get => (double) GetValue(YAxisMinProperty);
      set => SetValue(YAxisMinProperty, value);
    }

    public bool CanUserInteract
    {
      get => (bool) GetValue(CanUserInteractProperty);
      set => SetValue(CanUserInteractProperty, value);
    }

    public Color BarFill
    {
      get => (Color) GetValue(BarFillProperty);
      set => SetValue(BarFillProperty, value);
    }

    public Color BarStroke
    {
      get => (Color) GetValue(BarStrokeProperty);
      set => SetValue(BarStrokeProperty, value);
    }

    public Color AxisTicksStroke
    {
      get => (Color) GetValue(AxisTicksStrokeProperty);
      set => SetValue(AxisTicksStrokeProperty, value);
    }

    public object VerticalRanges
    {
      get => GetValue(VerticalRangesProperty);
      set => SetValue(VerticalRangesProperty, value);
    }

    public ICommand RangeCreatedCommand
    {
      get => (ICommand) GetValue(RangeCreatedCommandProperty);
      set => SetValue(RangeCreatedCommandProperty, value);
    }

    public ISelectableRange SelectedRange
    {
      get => (ISelectableRange) GetValue(SelectedRangeProperty);
      set => SetValue(SelectedRangeProperty, value);
    }

    public Color AreaFill
    {
      get => (Color) GetValue(AreaFillProperty);
      set => SetValue(AreaFillProperty, value);
    }

    public IPointDataSource Data
    {
      get => (IPointDataSource) GetValue(DataProperty);
      set => SetValue(DataProperty, value);
    }

    public bool CanCreateRanges
    {
      get => (bool) GetValue(CanCreateRangesProperty);
      set => SetValue(CanCreateRangesProperty, value);
    }

    public bool EnableRangeSelection
    {
      get => (bool) GetValue(EnableRangeSelectionProperty);
      set => SetValue(EnableRangeSelectionProperty, value);
    }

    public bool CanInteractWithRanges
    {
      get => (bool) GetValue(CanInteractWithRangesProperty);
      set => SetValue(CanInteractWithRangesProperty, value);
    }

    public Cursor RangeHoverCursor
    {
      get => (Cursor) GetValue(RangeHoverCursorProperty);
      set => SetValue(RangeHoverCursorProperty, value);
    }

    /// <summary>
    /// Raised at the end of OnApplyTemplate, after mainGraph is assigned, so handlers can already
    /// use Graph.
    /// </summary>
    public event EventHandler TemplateApplied;

    /// <summary>
    /// Null until the template is applied. It stays null if the template has no PART_Chart or if
    /// that part is not a DataGraph.
    /// </summary>
    private DataGraph mainGraph;

    /// <summary>
    /// The part is fetched before the event is raised, so subscribers to TemplateApplied see a
    /// populated Graph.
    /// </summary>
    public override void OnApplyTemplate()
    {
      mainGraph = GetTemplateChild("PART_Chart") as DataGraph;
      base.OnApplyTemplate();

      TemplateApplied?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Does nothing before the template is applied. Otherwise it requests a visible rectangle built
    /// from the axis limits as (x, y, width, height). For example, XAxisMin 100, XAxisMax 900,
    /// YAxisMin 0 and YAxisMax 50 give a rectangle at (100, 0) that is 800 wide and 50 high.
    /// </summary>
    public void ResetScales()
    {
      if (mainGraph == null)
      {
        return;
      }

      mainGraph.Viewport.RequestedVisible = new Microsoft.Research.DynamicDataDisplay.DataRect(XAxisMin, YAxisMin, XAxisMax - XAxisMin, YAxisMax - YAxisMin);
    }

    /// <summary>
    /// Works out the control's bounds in its parent's coordinates and asks GraphScreenshotHelper to
    /// capture that area. For example, a 400×300 control placed at (20, 10) in its parent maps to
    /// TopLeft (20, 10) and BottomRight (420, 310), which gives Int32Rect(20, 10, 400, 300).
    /// </summary>
    public BitmapSource RenderBitmapSource(bool withBackground)
    {
      var parent = Parent as UIElement;

      var graphicalArea = new Rect(RenderSize);
      var renderBeginningPoint = graphicalArea.TopLeft;
      var renderExtent = graphicalArea.BottomRight;

      // When Parent is not a UIElement, the area stays in the control's own coordinates and starts
      // at (0, 0).
      if (parent != null)
      {
        renderBeginningPoint = TranslatePoint(renderBeginningPoint, parent);
        renderExtent = TranslatePoint(renderExtent, parent);
      }

      var screenPosition = new Rect(renderBeginningPoint, renderExtent);
      // The int casts truncate fractional positions and sizes, so a width of 400.7 becomes 400.
      var renderedArea = new Int32Rect((int) screenPosition.X, (int) screenPosition.Y, (int) screenPosition.Width, (int) screenPosition.Height);

      return GraphScreenshotHelper.CreateScreenshot(this, renderedArea, withBackground);
    }

    /// <summary>
    /// Returns null until the template has supplied a DataGraph.
    /// </summary>
    public IGraph Graph
    {
      get { return mainGraph; }
    }

    /// <summary>
    /// Wraps the points in a data source whose X and Y mappings read Point.X and Point.Y, then
    /// replaces Data with it.
    /// </summary>
    public void SetData(IEnumerable<Point> data)
    {
      var pointDataSource = new EnumerableDataSource<Point>(data);
      pointDataSource.SetXMapping(p => p.X);
      pointDataSource.SetYMapping(p => p.Y);
      Data = pointDataSource;
    }
  }
}
