/*
 * A WPF control that a Plotter2D hosts in its central grid. It draws a thin horizontal band across
 * the full visible width at data height Level, and the user can drag it up and down. Level is
 * clamped to [MinimumValue, MaximumValue] both in its own change callback and whenever either
 * bound changes. Each Level change and each viewport change recomputes the band's screen
 * rectangle. The band has nothing to draw until the template supplies PART_LinePath and
 * OnPlotterAttached has supplied the plotter.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Research.DynamicDataDisplay;

namespace NORVOLOR.Mustang.Controls
{
    public class AdjustableHorizontalPoint : Control, IPlotterElement
    {
        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register(nameof(Fill), typeof (Brush), typeof (AdjustableHorizontalPoint), new PropertyMetadata(null));

        public static readonly DependencyProperty LevelProperty = DependencyProperty.Register(
            nameof(Level),
            typeof (double),
            typeof (AdjustableHorizontalPoint),
            new PropertyMetadata(0.0, OnLevelPropertyChanged));

        /// <summary>
        /// A single geometry instance shared with the template path. UpdatePathBounds mutates its
        /// Rect in place, so the path redraws without Data being reassigned.
        /// </summary>
        readonly RectangleGeometry lineGeometry = new RectangleGeometry();
        Plotter2D plotter2D;
        Path linePath;
        bool isMouseDown;

        /// <summary>
        /// Drag anchors in data coordinates, captured on mouse down. Later moves are measured
        /// against them rather than accumulated step by step.
        /// </summary>
        Point initialDragPoint;
        double initialLevel;

        public static readonly DependencyProperty MinimumValueProperty =
            DependencyProperty.Register(
                nameof(MinimumValue),
                typeof (double),
                typeof (AdjustableHorizontalPoint),
                new FrameworkPropertyMetadata(0.0, OnMinimumValuePropertyChanged));

        public static readonly DependencyProperty MaximumValueProperty =
            DependencyProperty.Register(
                nameof(MaximumValue),
                typeof (double),
                typeof (AdjustableHorizontalPoint),
                new FrameworkPropertyMetadata(0.0, OnMaximumValuePropertyChanged));

        static AdjustableHorizontalPoint()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof (AdjustableHorizontalPoint),
                new FrameworkPropertyMetadata(typeof (AdjustableHorizontalPoint)));
        }

        public Brush Fill
        {
            get
            {
                return (Brush) GetValue(FillProperty);
            }
            set
            {
                SetValue(FillProperty, value);
            }
        }

        public double Level
        {
            get { return (double) GetValue(LevelProperty); }
            set { SetValue(LevelProperty, value); }
        }

        public double MinimumValue
        {
            get { return (double) GetValue(MinimumValueProperty); }
            set { SetValue(MinimumValueProperty, value); }
        }

        public double MaximumValue
        {
            get { return (double) GetValue(MaximumValueProperty); }
            set { SetValue(MaximumValueProperty, value); }
        }

        public Plotter Plotter { get; private set; }

        public void OnPlotterAttached(Plotter plotter)
        {
            plotter2D = (Plotter2D)plotter;
            Plotter = plotter;
            Plotter.CentralGrid.Children.Add(this);
            plotter2D.Viewport.PropertyChanged += OnViewportPropertyChanged;
        }

        public void OnPlotterDetaching(Plotter plotter)
        {
            plotter.CentralGrid.Children.Remove(this);
            plotter2D.Viewport.PropertyChanged -= OnViewportPropertyChanged;
            Plotter = null;
        }

        public override void OnApplyTemplate()
        {
            // The template must contain a Path named PART_LinePath; otherwise the next line
            // dereferences null.
            linePath = GetTemplateChild("PART_LinePath") as Path;
            linePath.Data = lineGeometry;
            base.OnApplyTemplate();
        }

        void OnViewportPropertyChanged(object sender, ExtendedPropertyChangedEventArgs e)
        {
            UpdatePathBounds();
        }

        /// <summary>
        /// Maps the left and right edges of the visible data range at height Level to screen
        /// points. It returns early until a plotter is attached, so Level changes made before then
        /// draw nothing.
        /// </summary>
        void UpdatePathBounds()
        {
            if (plotter2D == null)
            {
                return;
            }

            CoordinateTransform t = plotter2D.Viewport.Transform;

            DataRect visible = plotter2D.Viewport.Visible;
            Point centerDataLevelPoint = new Point(visible.XMin, Level);
            Point centerScreenPoint = centerDataLevelPoint.DataToScreen(t);
            Point topScreenPoint = new Point(visible.XMin + visible.Width, Level).DataToScreen(t);

            // The rectangle is 4 pixels tall and centred on Level's screen Y. For example, if
            // Level maps to screen y=100, the band covers y 98 to 102 across the visible width.
            lineGeometry.Rect = new Rect(new Point(centerScreenPoint.X, centerScreenPoint.Y - 2), new Point(topScreenPoint.X, topScreenPoint.Y + 2));
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            e.Handled = true;
            isMouseDown = true;
            // Converts the mouse position to data coordinates, so the drag delta below is in Level
            // units rather than pixels.
            initialDragPoint = e.GetPosition(Plotter.CentralGrid).ScreenToData(plotter2D.Viewport.Transform);
            initialLevel = Level;

            // If the mouse cannot be captured, the drag is abandoned, and later moves are ignored.
            if (!CaptureMouse())
            {
                isMouseDown = false;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (!isMouseDown)
            {
                return;
            }

            Point mousePolotterPosition =
                e.GetPosition(Plotter.CentralGrid).ScreenToData(plotter2D.Viewport.Transform);
            // The new value is the starting Level plus the vertical data distance from the press
            // point. For example, initialLevel 5, press at y=2 and mouse at y=3.5 give 6.5 before
            // clamping.
            double pendingValueToAdd = mousePolotterPosition.Y - initialDragPoint.Y;
            double finalValue = LimitLevelPropertyValue(MinimumValue, MaximumValue, initialLevel + pendingValueToAdd);
            Level = finalValue;
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            if (isMouseDown)
            {
                isMouseDown = false;
                ReleaseMouseCapture();
            }
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            if (!isMouseDown)
            {
                ReleaseMouseCapture();
            }
        }

        static void OnLevelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            if (d is AdjustableHorizontalPoint @this)
            {
                // Writing the clamped value re-enters this callback once. On that pass the value
                // is already in range and unchanged, so no further change is raised.
                @this.Level = LimitLevelPropertyValue(@this.MinimumValue, @this.MaximumValue, (double)args.NewValue);
                @this.UpdatePathBounds();
            }
        }

        static double LimitLevelPropertyValue(double min, double max, double pendingValue)
        {
            // Clamps the value into [min, max]. With min 0, max 10 and 12 it returns 10. If min
            // exceeds max, min wins. With both bounds at their 0 defaults, Level is forced to 0.
            return System.Math.Max(min, System.Math.Min(pendingValue, max));
        }

        static void OnMinimumValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not AdjustableHorizontalPoint @this)
            {
                return;
            }

            // Re-clamps the current Level against the new minimum, so a raised floor pulls Level
            // up immediately.
            @this.Level = LimitLevelPropertyValue((double)e.NewValue, @this.MaximumValue, @this.Level);
        }

        static void OnMaximumValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not AdjustableHorizontalPoint @this)
            {
                return;
            }

            @this.Level = LimitLevelPropertyValue(@this.MinimumValue, (double)e.NewValue, @this.Level);
        }
    }
}
