// Stand-in for DynamicDataDisplay (not served by any registry): numeric axes with ticks and labels,
// the grid of lines at the ticks, axis titles and the range type, as the controls call them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Microsoft.Research.DynamicDataDisplay.Charts
{
    /// <summary>
    /// A range of values.
    /// </summary>
    public struct Range<T>
    {
        /// <summary>Initializes the range.</summary>
        public Range(T min, T max)
        {
            Min = min;
            Max = max;
        }

        /// <summary>Gets the lower end.</summary>
        public T Min { get; }

        /// <summary>Gets the upper end.</summary>
        public T Max { get; }
    }

    /// <summary>
    /// Rounded tick values over a range.
    /// </summary>
    internal static class TickHelper
    {
        /// <summary>Ticks at multiples of 1, 2 or 5 times a power of ten, about count of them.</summary>
        public static IList<double> CreateTicks(double min, double max, int count)
        {
            var ticks = new List<double>();
            var span = max - min;
            if (!(span > 0) || double.IsInfinity(span) || count < 1)
            {
                return ticks;
            }
            var rough = span / count;
            var power = Math.Pow(10, Math.Floor(Math.Log10(rough)));
            var step = power;
            foreach (var factor in new[] { 1.0, 2.0, 5.0, 10.0 })
            {
                step = factor * power;
                if (step >= rough)
                {
                    break;
                }
            }
            for (var tick = Math.Ceiling(min / step) * step; tick <= max + step * 1e-9; tick += step)
            {
                ticks.Add(Math.Abs(tick) < step * 1e-9 ? 0 : tick);
            }
            return ticks;
        }
    }

    /// <summary>
    /// Draws the tick marks and labels of an axis.
    /// </summary>
    public class AxisControl : Canvas
    {
        private const double TickLength = 4;
        private readonly bool isHorizontal;

        internal AxisControl(bool isHorizontal)
        {
            this.isHorizontal = isHorizontal;
            TicksPath = new Path { Stroke = Brushes.Black, StrokeThickness = 1 };
            ClipToBounds = false;
            if (isHorizontal)
            {
                Height = 24;
            }
            else
            {
                Width = 48;
            }
        }

        /// <summary>Gets the path of the tick marks.</summary>
        public Path TicksPath { get; }

        internal void Update(Viewport2D viewport)
        {
            Children.Clear();
            var transform = viewport.Transform;
            var visible = viewport.Visible;
            if (visible.IsEmpty || visible.Width <= 0 || visible.Height <= 0)
            {
                return;
            }
            var output = viewport.Output;
            var ticks = isHorizontal
                ? TickHelper.CreateTicks(visible.XMin, visible.XMax, Math.Max(2, (int)(output.Width / 80)))
                : TickHelper.CreateTicks(visible.YMin, visible.YMax, Math.Max(2, (int)(output.Height / 40)));
            var geometry = new GeometryGroup();
            foreach (var tick in ticks)
            {
                var viewportPoint = isHorizontal ? new Point(tick, visible.YMin) : new Point(visible.XMin, tick);
                var screen = transform.ViewportToScreen(viewportPoint);
                var data = transform.DataTransform.ViewportToData(viewportPoint);
                var label = new TextBlock { Text = (isHorizontal ? data.X : data.Y).ToString("G4", CultureInfo.CurrentCulture) };
                if (isHorizontal)
                {
                    geometry.Children.Add(new LineGeometry(new Point(screen.X, 0), new Point(screen.X, TickLength)));
                    SetLeft(label, screen.X);
                    SetTop(label, TickLength);
                }
                else
                {
                    geometry.Children.Add(new LineGeometry(new Point(Width - TickLength, screen.Y), new Point(Width, screen.Y)));
                    SetRight(label, TickLength + 2);
                    SetTop(label, screen.Y - 8);
                }
                Children.Add(label);
            }
            TicksPath.Data = geometry;
            Children.Add(TicksPath);
        }
    }

    /// <summary>
    /// A numeric axis of a plotter.
    /// </summary>
    public abstract class NumericAxis : ContentControl, IPlotterElement
    {
        private readonly bool isHorizontal;

        /// <summary>Initializes the axis.</summary>
        protected NumericAxis(bool isHorizontal)
        {
            this.isHorizontal = isHorizontal;
            AxisControl = new AxisControl(isHorizontal);
            Content = AxisControl;
        }

        /// <summary>Gets the control that draws the ticks.</summary>
        public AxisControl AxisControl { get; }

        /// <inheritdoc />
        public Plotter Plotter { get; private set; }

        /// <inheritdoc />
        public void OnPlotterAttached(Plotter plotter)
        {
            Plotter = plotter;
            (isHorizontal ? (Panel)plotter.BottomPanel : plotter.LeftPanel).Children.Add(this);
            if (plotter is Plotter2D plotter2D)
            {
                plotter2D.Viewport.PropertyChanged += OnViewportPropertyChanged;
                AxisControl.Update(plotter2D.Viewport);
            }
        }

        /// <inheritdoc />
        public void OnPlotterDetaching(Plotter plotter)
        {
            if (plotter is Plotter2D plotter2D)
            {
                plotter2D.Viewport.PropertyChanged -= OnViewportPropertyChanged;
            }
            (isHorizontal ? (Panel)plotter.BottomPanel : plotter.LeftPanel).Children.Remove(this);
            Plotter = null;
        }

        private void OnViewportPropertyChanged(object sender, ExtendedPropertyChangedEventArgs e)
        {
            AxisControl.Update((Viewport2D)sender);
        }
    }

    /// <summary>
    /// The horizontal axis, below the graphs.
    /// </summary>
    public class HorizontalAxis : NumericAxis
    {
        /// <summary>Initializes the axis.</summary>
        public HorizontalAxis()
            : base(true)
        {
        }
    }

    /// <summary>
    /// The vertical axis, left of the graphs.
    /// </summary>
    public class VerticalAxis : NumericAxis
    {
        /// <summary>Initializes the axis.</summary>
        public VerticalAxis()
            : base(false)
        {
        }
    }

    /// <summary>
    /// Lines across the graphs at the ticks of the main axes.
    /// </summary>
    public class AxisGrid : Canvas, IPlotterElement
    {
        /// <summary>Initializes the grid.</summary>
        public AxisGrid()
        {
            GridLinesPath = new Path { Stroke = Brushes.LightGray, StrokeThickness = 1 };
            Children.Add(GridLinesPath);
            IsHitTestVisible = false;
            Panel.SetZIndex(this, -1);
        }

        /// <summary>Gets the path of the grid lines.</summary>
        public Path GridLinesPath { get; }

        /// <inheritdoc />
        public Plotter Plotter { get; private set; }

        /// <inheritdoc />
        public void OnPlotterAttached(Plotter plotter)
        {
            Plotter = plotter;
            plotter.CentralGrid.Children.Add(this);
            ((Plotter2D)plotter).Viewport.PropertyChanged += OnViewportPropertyChanged;
        }

        /// <inheritdoc />
        public void OnPlotterDetaching(Plotter plotter)
        {
            ((Plotter2D)plotter).Viewport.PropertyChanged -= OnViewportPropertyChanged;
            plotter.CentralGrid.Children.Remove(this);
            Plotter = null;
        }

        private void OnViewportPropertyChanged(object sender, ExtendedPropertyChangedEventArgs e)
        {
            var viewport = (Viewport2D)sender;
            var visible = viewport.Visible;
            var output = viewport.Output;
            var transform = viewport.Transform;
            var geometry = new GeometryGroup();
            if (!visible.IsEmpty)
            {
                // These ticks are computed here with the same count formula as the axes, rather
                // than taken from the plotter's axes as DynamicDataDisplay's grid does, so they
                // match the axes only while both formulas agree.
                foreach (var x in TickHelper.CreateTicks(visible.XMin, visible.XMax, Math.Max(2, (int)(output.Width / 80))))
                {
                    var sx = transform.ViewportToScreen(new Point(x, visible.YMin)).X;
                    geometry.Children.Add(new LineGeometry(new Point(sx, output.Top), new Point(sx, output.Bottom)));
                }
                foreach (var y in TickHelper.CreateTicks(visible.YMin, visible.YMax, Math.Max(2, (int)(output.Height / 40))))
                {
                    var sy = transform.ViewportToScreen(new Point(visible.XMin, y)).Y;
                    geometry.Children.Add(new LineGeometry(new Point(output.Left, sy), new Point(output.Right, sy)));
                }
            }
            GridLinesPath.Data = geometry;
        }
    }
}

namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>
    /// The title below the horizontal axis.
    /// </summary>
    public class HorizontalAxisTitle : ContentControl, IPlotterElement
    {
        /// <summary>Initializes the title.</summary>
        public HorizontalAxisTitle()
        {
            HorizontalAlignment = HorizontalAlignment.Center;
        }

        /// <inheritdoc />
        public Plotter Plotter { get; private set; }

        /// <inheritdoc />
        public void OnPlotterAttached(Plotter plotter)
        {
            Plotter = plotter;
            plotter.BottomPanel.Children.Add(this);
        }

        /// <inheritdoc />
        public void OnPlotterDetaching(Plotter plotter)
        {
            plotter.BottomPanel.Children.Remove(this);
            Plotter = null;
        }
    }

    /// <summary>
    /// The title left of the vertical axis, turned upright.
    /// </summary>
    public class VerticalAxisTitle : ContentControl, IPlotterElement
    {
        /// <summary>Initializes the title.</summary>
        public VerticalAxisTitle()
        {
            VerticalAlignment = VerticalAlignment.Center;
            LayoutTransform = new RotateTransform(-90);
        }

        /// <inheritdoc />
        public Plotter Plotter { get; private set; }

        /// <inheritdoc />
        public void OnPlotterAttached(Plotter plotter)
        {
            Plotter = plotter;
            plotter.LeftPanel.Children.Insert(0, this);
        }

        /// <inheritdoc />
        public void OnPlotterDetaching(Plotter plotter)
        {
            plotter.LeftPanel.Children.Remove(this);
            Plotter = null;
        }
    }
}
