/*
 * Draws a draggable vertical marker on a DynamicDataDisplay plotter at the data x-coordinate held
 * in Level, kept within MinimumValue..MaximumValue. Once attached, the control adds itself to the
 * plotter's central grid and recomputes a screen rectangle whenever the viewport changes. The
 * template's Path draws that shared RectangleGeometry. A left press records the drag start in data
 * coordinates, and each mouse move turns the horizontal data offset into a new Level. Changes to
 * Level, MinimumValue and MaximumValue all pass through the same clamp.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Common;
using Microsoft.Research.DynamicDataDisplay.PointMarkers;
using System;

namespace NORVOLOR.Mustang.Controls
{
    
    public class AdjustableVerticalPoint : Control, IPlotterElement
    {
        /// <summary>
        /// Points the default style lookup at this type, so the control's template, which must
        /// supply PART_LinePath, comes from its themed style.
        /// </summary>
        static AdjustableVerticalPoint()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AdjustableVerticalPoint),
                                                     new FrameworkPropertyMetadata(typeof(AdjustableVerticalPoint)));
        }

        #region Dependency properties
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register(
            "Fill", typeof(Brush), typeof(AdjustableVerticalPoint), new PropertyMetadata(null));
        public Brush Fill
        {
            get { return (Brush)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        /// <summary>
        /// Data-space x-coordinate of the marker; the change callback clamps it to the range and
        /// redraws the rectangle.
        /// </summary>
        public static readonly DependencyProperty LevelProperty = DependencyProperty.Register(
            "Level",
            typeof(double),
            typeof(AdjustableVerticalPoint), new PropertyMetadata(0.0, OnLevelPropertyChanged));
        public double Level
        {
            get { return (double)GetValue(LevelProperty); }
            set { SetValue(LevelProperty, value); }
        }

        public static readonly DependencyProperty MinimumValueProperty =
            DependencyProperty.Register("MinimumValue", typeof(double), typeof(AdjustableVerticalPoint),
            new FrameworkPropertyMetadata(0.0, OnMinimumValuePropertyChanged));
        public double MinimumValue
        {
            get { return (double)GetValue(MinimumValueProperty); }
            set { SetValue(MinimumValueProperty, value); }
        }

        public static readonly DependencyProperty MaximumValueProperty =
            DependencyProperty.Register("MaximumValue", typeof(double), typeof(AdjustableVerticalPoint),
            new FrameworkPropertyMetadata(0.0, OnMaximumValuePropertyChanged));
        public double MaximumValue
        {
            get { return (double)GetValue(MaximumValueProperty); }
            set { SetValue(MaximumValueProperty, value); }
        }
        #endregion

        /// <summary>
        /// Bounds of this adjustable vertical point
        /// </summary>
        private readonly RectangleGeometry lineGeometry = new RectangleGeometry();
        /// <summary>
        /// Plotter2D view of the attached plotter, needed for the viewport transform and visible
        /// area; UpdatePathBounds does nothing while it is null.
        /// </summary>
        private Plotter2D plotter2D;
        /// <summary>
        /// Path, that shows range
        /// </summary>
        private Path linePath;
        /// <summary>
        /// isMouseDown is true only between a left press that obtained mouse capture and the next
        /// mouse up; initialDragPoint and initialLevel are the data-space press point and the Level
        /// at that moment, so each move is measured from the press rather than from the previous
        /// move.
        /// </summary>
        private bool isMouseDown;
        private Point initialDragPoint;
        private double initialLevel;

        #region IPlotterElement Members

        public void OnPlotterAttached(Plotter plotter)
        {
            // The cast throws if the plotter is not a Plotter2D.
            plotter2D = (Plotter2D)plotter;

            Plotter = plotter;
            Plotter.CentralGrid.Children.Add(this);

            // Redraws on pan or zoom so the rectangle follows its data coordinate;
            // OnPlotterDetaching removes this handler.
            plotter2D.Viewport.PropertyChanged += OnViewportPropertyChanged;
            UpdatePathBounds();
        }

        public void OnPlotterDetaching(Plotter plotter)
        {
            plotter.CentralGrid.Children.Remove(this);
            plotter2D.Viewport.PropertyChanged -= OnViewportPropertyChanged;
            Plotter = null;
        }

        #endregion

        #region IPlotterElement Members


        public Plotter Plotter { get; private set; }

        #endregion

        public override void OnApplyTemplate()
        {
            // The template must contain a Path named PART_LinePath; the geometry object is shared,
            // so later UpdatePathBounds calls change what that Path draws without touching the
            // Path.
            linePath = GetTemplateChild("PART_LinePath") as Path;
            linePath.Data = lineGeometry;
            base.OnApplyTemplate();
        }


        /// <summary>
        /// Updates internal render data, when user navigates with plotter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnViewportPropertyChanged(object sender, ExtendedPropertyChangedEventArgs e)
        {
            UpdatePathBounds();
        }

        /// <summary>
        /// Updates internal render data
        /// </summary>
        private void UpdatePathBounds()
        {
            if (plotter2D == null) return;
            var viewportTransform = plotter2D.Viewport.Transform;
            var visible = plotter2D.Viewport.Visible;

            // Both ends use the same data x (Level) with the visible bottom and top, so the
            // rectangle spans the full visible height. Example: if Level maps to screen x 150, the
            // rectangle runs from x 148 to 152, a 4-pixel band centred on the marker.
            Point screenLow = new Point(Level, visible.YMin).DataToScreen(viewportTransform);
            Point screenHigh = new Point(Level, visible.YMin + visible.Height).DataToScreen(viewportTransform);
            lineGeometry.Rect = new Rect(new Point(screenLow.X - 2, screenLow.Y), new Point(screenHigh.X + 2, screenHigh.Y));
        }

        #region Mouse events

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            e.Handled = true;
            isMouseDown = true;
            // The press position is converted to data space so the drag offset is in the same
            // units as Level.
            initialDragPoint = e.GetPosition(Plotter.CentralGrid).ScreenToData(plotter2D.Viewport.Transform);
            initialLevel = Level;
            // If capture fails, the drag is cancelled and later moves leave Level alone.
            if (!CaptureMouse())
            {
                isMouseDown = false;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (!isMouseDown)
                return;
            var dataPoint = e.GetPosition(Plotter.CentralGrid).ScreenToData(plotter2D.Viewport.Transform);

            // Only horizontal movement counts. Example: a press at data x 4.0 with Level 5, then a
            // move to x 4.5, gives 5.5; with MaximumValue 5.2 the clamp returns 5.2.
            var xDelta = dataPoint.X - initialDragPoint.X;

            var newValue = LimitLevelPropertyValue(MinimumValue, MaximumValue, initialLevel + xDelta);

            Level = newValue;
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

        #endregion
        private static void OnLevelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            var vp = d as AdjustableVerticalPoint;
            if (vp != null)
            {
                // Assigning Level inside its own callback re-enters once when clamping changes the
                // value; the second pass clamps an already clamped number, gets the same value and
                // stops. Example: with range 0..10, a new value of 12 becomes 10.
                vp.Level = LimitLevelPropertyValue(vp.MinimumValue, vp.MaximumValue, (double)args.NewValue);
                vp.UpdatePathBounds();
            }
        }
        private static double LimitLevelPropertyValue(double min, double max, double pendingValue)
        {
            // If min exceeds max, min wins: min 5, max 2 and pending 3 give Math.Min(3, 2) = 2,
            // then Math.Max(5, 2) = 5.
            return Math.Max(min, Math.Min(pendingValue, max));
        }

        private static void OnMinimumValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var adjustableRange = d as AdjustableVerticalPoint;
            if (adjustableRange == null) return;
            // Re-clamps the current Level against the new lower bound; if Level moves, its own
            // callback redraws.
            adjustableRange.Level = LimitLevelPropertyValue((double)e.NewValue, adjustableRange.MaximumValue, adjustableRange.Level);
        }

        private static void OnMaximumValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var adjustableRange = d as AdjustableVerticalPoint;
            if (adjustableRange == null) return;
            // Same as the minimum case, using the new upper bound.
            adjustableRange.Level = LimitLevelPropertyValue(adjustableRange.MinimumValue, (double)e.NewValue, adjustableRange.Level);
        }
    }
}
