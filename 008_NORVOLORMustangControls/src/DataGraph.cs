using System;
using System.Windows;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// A Live Chart that is configurable.
    /// </summary>
    public class DataGraph : ChartPlotter, IGraph, IRenderable
    {
        /// <summary>
        /// X Axis min dependency property.
        /// </summary>
        public static readonly DependencyProperty XAxisMinProperty =
            DependencyProperty.Register("XAxisMin", typeof(double), typeof(DataGraph),
                                        new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnExtentPropertyChanged));
        /// <summary>
        /// X Axis max dependency property.
        /// </summary>
        public static readonly DependencyProperty XAxisMaxProperty =
            DependencyProperty.Register("XAxisMax", typeof(double), typeof(DataGraph),
                                        new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnExtentPropertyChanged));
        /// <summary>
        /// Y Axis min dependency property.
        /// </summary>
        public static readonly DependencyProperty YAxisMinProperty =
            DependencyProperty.Register("YAxisMin", typeof(double), typeof(DataGraph),
                                        new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnExtentPropertyChanged));
        /// <summary>
        /// Y Axis max dependency property.
        /// </summary>
        public static readonly DependencyProperty YAxisMaxProperty =
            DependencyProperty.Register("YAxisMax", typeof(double), typeof(DataGraph),
                                        new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnExtentPropertyChanged));
        /// <summary>
        /// User Interaction dependency property.
        /// </summary>
        public static readonly DependencyProperty CanUserInteractProperty =
            DependencyProperty.Register("CanUserInteract", typeof(bool), typeof(DataGraph),
                new PropertyMetadata(true, OnCanUserInteractPropertyChanged));
        /// <summary>
        /// Line Fill dependency property.
        /// </summary>
        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register("Fill", typeof(Color), typeof(DataGraph), new PropertyMetadata());

        /// <summary>
        /// Axis Tick Stroke dependency property.
        /// </summary>
        public static readonly DependencyProperty AxisTicksStrokeProperty =
            DependencyProperty.Register("AxisTicksStroke", typeof(Brush), typeof(DataGraph), new PropertyMetadata(null, OnAxisTicksStrokePropertyChanged));

        /// <summary>
        /// Axis Text Stroke dependency property.
        /// </summary>
        public static readonly DependencyProperty AxisTextStrokeProperty =
            DependencyProperty.Register("AxisTextStroke", typeof(Brush), typeof(DataGraph), new PropertyMetadata(null, OnAxisTextStrokePropertyChanged));

        /// <summary>
        /// XAxisTitle dependency property.
        /// </summary>
        public static readonly DependencyProperty XAxisTitleProperty =
            DependencyProperty.Register("XAxisTitle", typeof(string), typeof(DataGraph), new PropertyMetadata(null));
        /// <summary>
        /// YAxisTitle dependency property.
        /// </summary>
        public static readonly DependencyProperty YAxisTitleProperty =
            DependencyProperty.Register("YAxisTitle", typeof(string), typeof(DataGraph), new PropertyMetadata(null));

        /// <summary>
        /// Grid Lines Stroke dependency property.
        /// </summary>
        public static readonly DependencyProperty GridLinesStrokeProperty =
            DependencyProperty.Register("GridLinesStroke", typeof(Brush), typeof(DataGraph), new PropertyMetadata(null, OnGridLinesStrokePropertyChanged));

        /// <summary>
        /// Axis tick brush color property
        /// </summary>
        public static readonly DependencyProperty AxisTicksStrokeColourProperty =
            DependencyProperty.Register("AxisTicksStrokeColour", typeof(Color), typeof(DataGraph), 
                new PropertyMetadata(Colors.White, OnAxisTicksStrokeColourPropertyChanged));

        /// <summary>
        /// Axis Text brush color property
        /// </summary>
        public static readonly DependencyProperty AxisTextStrokeColourProperty =
            DependencyProperty.Register("AxisTextStrokeColour", typeof(Color), typeof(DataGraph),
                new PropertyMetadata(Colors.White, OnAxisTextStrokeColourPropertyChanged));

        /// <summary>
        /// Grid lines brush color property
        /// </summary>
        public static readonly DependencyProperty GridLinesStrokeColourProperty =
            DependencyProperty.Register("GridLinesStrokeColour", typeof(Color), typeof(DataGraph),
                new PropertyMetadata(Colors.White, OnGridLinesStrokeColourPropertyChanged));

        /// <summary>
        /// Static member to bind XAML to this control's DP.
        /// </summary>
        /// <param name="d">The graph.</param>
        /// <param name="e">Event arguments.</param>
        private static void OnAxisTicksStrokeColourPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Acts only on DataGraph instances. WPF raises this callback only when the value
            // changes, so the White default reaches the axes only once the property is set.
            if (!(d is DataGraph theGraph)) return;
            theGraph.OnAxisTicksStrokeColourChanged();
        }

        /// <summary>
        /// Static member to bind XAML to this control's DP.
        /// </summary>
        /// <param name="d">The graph.</param>
        /// <param name="e">Event arguments.</param>
        private static void OnAxisTextStrokeColourPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is DataGraph theGraph)) return;
            theGraph.OnAxisTextStrokeColourChanged();
        }

        /// <summary>
        /// Static member to bind XAML to this control's DP.
        /// </summary>
        /// <param name="d">The graph.</param>
        /// <param name="e">Event arguments.</param>
        private static void OnGridLinesStrokeColourPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is DataGraph theGraph)) return;
            theGraph.OnGridLinesStrokeColourChanged();
        }

        /// <summary>
        /// Gets or sets the Axis Ticks Stroke Colour (brush color) dependency property.
        /// </summary>
        public Color AxisTicksStrokeColour
        {
            get => (Color)GetValue(AxisTicksStrokeColourProperty);
            set => SetValue(AxisTicksStrokeColourProperty, value);
        }

        /// <summary>
        /// Gets or sets the Axis Text Stroke Colour (brush color) dependency property.
        /// </summary>
        public Color AxisTextStrokeColour
        {
            get => (Color)GetValue(AxisTextStrokeColourProperty);
            set => SetValue(AxisTextStrokeColourProperty, value);
        }

        /// <summary>
        /// Gets or sets the Grid Lines Stroke Colour (brush color) dependency property.
        /// </summary>
        public Color GridLinesStrokeColour
        {
            get => (Color)GetValue(GridLinesStrokeColourProperty);
            set => SetValue(GridLinesStrokeColourProperty, value);
        }

        /// <summary>
        /// Handles binding the stroke colour to the built in brush.
        /// </summary>
        private void OnAxisTicksStrokeColourChanged()
        {
            // Both axes share one brush. AxisTicksStroke writes the same TicksPath.Stroke, so
            // whichever of the two properties changed last decides the tick colour.
            var horizontalAxis = MainHorizontalAxis as HorizontalAxis;
            var brush = new SolidColorBrush(AxisTicksStrokeColour);

            // Axes of any other type are skipped without error, and their ticks keep their current
            // stroke.
            if (horizontalAxis != null)
            {
                horizontalAxis.AxisControl.TicksPath.Stroke = brush;
            }

            var verticalAxis = MainVerticalAxis as VerticalAxis;
            if (verticalAxis != null)
            {
                verticalAxis.AxisControl.TicksPath.Stroke = brush;
            }
        }

        /// <summary>
        /// Handles binding the stroke colour to the built in brush.
        /// </summary>
        private void OnAxisTextStrokeColourChanged()
        {
            // AxisTextStroke sets the same Foreground on both axes, so the later of the two
            // changes wins.
            var horizontalAxis = MainHorizontalAxis as HorizontalAxis;
            var brush = new SolidColorBrush(AxisTextStrokeColour);

            if (horizontalAxis != null)
            {
                horizontalAxis.Foreground = brush;
            }

            var verticalAxis = MainVerticalAxis as VerticalAxis;
            if (verticalAxis != null)
            {
                verticalAxis.Foreground = brush;
            }
        }

        /// <summary>
        /// Handles binding the stroke colour to the built in brush.
        /// </summary>
        private void OnGridLinesStrokeColourChanged()
        {
            // If the grid or its path does not exist yet, the colour is dropped and not reapplied
            // later. GridLinesStroke writes the same Stroke, and the last change wins.
            var brush = new SolidColorBrush(GridLinesStrokeColour);
            if (AxisGrid == null || AxisGrid.GridLinesPath == null) return;
            AxisGrid.GridLinesPath.Stroke = brush;
        }

        /// <summary>
        /// Overrides the default style key.
        /// </summary>
        static DataGraph()
        {
            // Without this override the control would use the base ChartPlotter style instead of a
            // style keyed on DataGraph.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DataGraph), new FrameworkPropertyMetadata(typeof(DataGraph)));
        }

        /// <summary>
        /// Gets or sets grid lines stroke dependency property.
        /// </summary>
        public Brush GridLinesStroke
        {
            get => (Brush)GetValue(GridLinesStrokeProperty);
            set => SetValue(GridLinesStrokeProperty, value);
        }

        /// <summary>
        /// Routed events subscription.
        /// </summary>
        public DataGraph()
        {
            // Loaded can be raised more than once, for example when the control is removed from
            // the visual tree and added again, so OnLoaded runs each time.
            Loaded += OnLoaded;
        }

        /// <summary>
        /// Gets or sets axis text stroke dependency property.
        /// </summary>
        public Brush AxisTextStroke
        {
            get => (Brush)GetValue(AxisTextStrokeProperty);
            set => SetValue(AxisTextStrokeProperty, value);
        }

        /// <summary>
        /// Gets or sets the XAxisTitle title dependency property.
        /// </summary>
        public string XAxisTitle
        {
            get => (string)GetValue(XAxisTitleProperty);
            set => SetValue(XAxisTitleProperty, value);
        }

        /// <summary>
        /// Gets or sets the YAxisTitle title dependency property.
        /// </summary>
        public string YAxisTitle
        {
            get => (string)GetValue(YAxisTitleProperty);
            set => SetValue(YAxisTitleProperty, value);
        }

        /// <summary>
        /// Gets or sets X Axis min dependency property.
        /// </summary>
        public double XAxisMin
        {
            get => (double)GetValue(XAxisMinProperty);
            set => SetValue(XAxisMinProperty, value);
        }

        /// <summary>
        /// Gets or sets X Axis max dependency property.
        /// </summary>
        public double XAxisMax
        {
            get => (double)GetValue(XAxisMaxProperty);
            set => SetValue(XAxisMaxProperty, value);
        }

        /// <summary>
        /// Gets or sets Y Axis max dependency property.
        /// </summary>
        public double YAxisMax
        {
            get => (double)GetValue(YAxisMaxProperty);
            set => SetValue(YAxisMaxProperty, value);
        }

        /// <summary>
        /// Gets or sets Y Axis min dependency property.
        /// </summary>
        public double YAxisMin
        {
            get => (double)GetValue(YAxisMinProperty);
            set => SetValue(YAxisMinProperty, value);
        }

        /// <summary>
        /// Gets or sets the livechart's user interaction behavior (true for front-end UI interaction, false for having it bound to another element such as a scroll bar).
        /// </summary>
        public bool CanUserInteract
        {
            get => (bool)GetValue(CanUserInteractProperty);
            set => SetValue(CanUserInteractProperty, value);
        }

        /// <summary>
        /// Gets or sets line renderer fill dependency property.
        /// </summary>
        public Color Fill
        {
            get => (Color)GetValue(FillProperty);
            set => SetValue(FillProperty, value);
        }

        /// <summary>
        /// Gets or sets axis ticks stroke dependency property.
        /// </summary>
        public Brush AxisTicksStroke
        {
            get => (Brush)GetValue(AxisTicksStrokeProperty);
            set => SetValue(AxisTicksStrokeProperty, value);
        }

        /// <summary>
        /// Resets scale to user defined maximums
        /// </summary>
        public virtual void ResetScales()
        {
            // Reapplies the four extent properties to the viewport, so any pan or zoom made since
            // is replaced by the configured rect.
            OnExtentsChanged();
        }

        /// <summary>
        /// Loaded event handler.
        /// </summary>
        /// <param name="sender">The caller.</param>
        /// <param name="e">Routed event args.</param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Takes the plotter's built-in context menu out of the chart's children.
            Children.Remove(DefaultContextMenu);
        }

        /// <summary>
        /// Applies domain changes to the viewport.
        /// </summary>
        private void OnExtentsChanged()
        {
            // if our graph is undefined on any axis, max will be less than min.
            var xRange = Math.Max(0, XAxisMax - XAxisMin);
            // Example: YAxisMin 10 and YAxisMax 4 give a height of 0, a flat rect at y = 10
            // instead of a negative size. With all four extents at their 0 defaults the rect is
            // empty at the origin.
            var yRange = Math.Max(0, YAxisMax - YAxisMin);

            // Domain and the requested visible area get the same rect, so the view shows exactly
            // the configured extents. Each of the four extent properties calls this separately, so
            // setting min and then max applies a rect in between. For example, min 50 with max
            // still 0 gives width 0 at x = 50.
            Viewport.Domain = new DataRect(XAxisMin, YAxisMin, xRange, yRange);
            Viewport.RequestedVisible = new DataRect(XAxisMin, YAxisMin, xRange, yRange);
        }

        /// <summary>
        /// Axis ticks stroke changed dependency property callback.
        /// </summary>
        private void OnAxisTicksStrokeChanged()
        {
            var horizontalAxis = MainHorizontalAxis as HorizontalAxis;
            if (horizontalAxis != null)
            {
                // The brush is passed on as it is, null included, and both axes share it.
                horizontalAxis.AxisControl.TicksPath.Stroke = AxisTicksStroke;
            }

            var verticalAxis = MainVerticalAxis as VerticalAxis;
            if (verticalAxis != null)
            {
                verticalAxis.AxisControl.TicksPath.Stroke = AxisTicksStroke;
            }
        }

        /// <summary>
        /// Grid lines stroke changed dependency property callback.
        /// </summary>
        private void OnGridLinesStrokeChanged()
        {
            // Skipped when the grid or its path does not exist yet. The value is not retried
            // later.
            if (AxisGrid == null || AxisGrid.GridLinesPath == null) return;
            AxisGrid.GridLinesPath.Stroke = GridLinesStroke;
        }

        /// <summary>
        /// Axis text stroke changed dependency property callback.
        /// </summary>
        private void OnAxisTextStrokeChanged()
        {
            var horizontalAxis = MainHorizontalAxis as HorizontalAxis;
            if (horizontalAxis != null)
            {
                horizontalAxis.Foreground = AxisTextStroke;
            }

            var verticalAxis = MainVerticalAxis as VerticalAxis;
            if (verticalAxis != null)
            {
                verticalAxis.Foreground = AxisTextStroke;
            }
        }

        /// <summary>
        /// Can user interact changed.
        /// </summary>
        private void OnCanUserInteractChanged()
        {
            // The Contains checks keep MouseNavigation from being added twice or removed when it
            // is absent. With interaction off, panning and zooming have to come from elsewhere,
            // such as a bound scroll bar.
            if (CanUserInteract && !Children.Contains(MouseNavigation))
            {
                Children.Add(MouseNavigation);
                return;
            }

            if (!CanUserInteract && Children.Contains(MouseNavigation))
            {
                Children.Remove(MouseNavigation);
            }
        }

        /// <summary>
        /// Static member to bind XAML to this control's DP.
        /// </summary>
        /// <param name="d">The graph.</param>
        /// <param name="e">Event arguments.</param>
        private static void OnExtentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is DataGraph theGraph)) return;
            theGraph.OnExtentsChanged();
        }

        /// <summary>
        /// Static member to bind XAML to this control's DP.
        /// </summary>
        /// <param name="d">The graph.</param>
        /// <param name="e">Event arguments.</param>
        private static void OnAxisTicksStrokePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is DataGraph theGraph)) return;
            theGraph.OnAxisTicksStrokeChanged();
        }

        /// <summary>
        /// Static member to bind XAML to this control's DP.
        /// </summary>
        /// <param name="d">The graph.</param>
        /// <param name="e">Event arguments.</param>
        private static void OnGridLinesStrokePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is DataGraph theGraph)) return;
            theGraph.OnGridLinesStrokeChanged();
        }

        /// <summary>
        /// Static member to bind XAML to this control's DP.
        /// </summary>
        /// <param name="d">The graph.</param>
        /// <param name="e">Event arguments.</param>
        private static void OnAxisTextStrokePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is DataGraph theGraph)) return;
            theGraph.OnAxisTextStrokeChanged();
        }

        /// <summary>
        /// Static member to bind XAML to this control's DP.
        /// </summary>
        /// <param name="d">The graph.</param>
        /// <param name="e">Event arguments.</param>
        private static void OnCanUserInteractPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is DataGraph theGraph)) return;
            theGraph.OnCanUserInteractChanged();
        }

        /// <summary>
        /// Renders control as a bitmap
        /// </summary>
        /// <param name="withBackground">Render with or without background? </param>
        /// <returns></returns>
        public System.Windows.Media.Imaging.BitmapSource RenderBitmapSource(bool withBackground)
        {
            // The parent supplies the outer coordinate system for the capture bounds.
            var panel = (UIElement)this.Parent;

            var innerRect = new Rect(this.RenderSize);
            var p1 = innerRect.TopLeft;
            var p2 = innerRect.BottomRight;
            // Without a parent the bounds stay in the control's own coordinates, starting at 0,0.
            if (panel != null)
            {
                // translate to outer coordinate system
                p1 = TranslatePoint(p1, panel);
                p2 = TranslatePoint(p2, panel);
            }
            var outerRect = new Rect(p1, p2);
            // The int casts truncate toward zero. Example: a 200.7 by 100.4 control placed at
            // 10.5, 5.2 in its parent gives Int32Rect(10, 5, 200, 100).
            var bounds = new Int32Rect((int)outerRect.X, (int)outerRect.Y, (int)outerRect.Width, (int)outerRect.Height);
            return GraphScreenshotHelper.CreateScreenshot(this, bounds, withBackground);
        }
    }
}
