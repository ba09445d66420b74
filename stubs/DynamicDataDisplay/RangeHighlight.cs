// Stand-in for DynamicDataDisplay (not served by any registry): shaded bands between two values
// drawn across the plot, and the colour-to-brush converter, as the selection tools call them.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Microsoft.Research.DynamicDataDisplay.Charts
{
    /// <summary>
    /// A band between two values, drawn across the whole visible plot.
    /// </summary>
    public abstract class RangeHighlight : ViewportElement2D
    {
        /// <summary>One edge of the band.</summary>
        public static readonly DependencyProperty Value1Property = DependencyProperty.Register(
            nameof(Value1), typeof(double), typeof(RangeHighlight), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>The other edge of the band.</summary>
        public static readonly DependencyProperty Value2Property = DependencyProperty.Register(
            nameof(Value2), typeof(double), typeof(RangeHighlight), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>The fill of the band.</summary>
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register(
            nameof(Fill), typeof(Brush), typeof(RangeHighlight), new FrameworkPropertyMetadata(Brushes.LightGray, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>Initializes the band, which lets the mouse through.</summary>
        protected RangeHighlight()
        {
            IsHitTestVisible = false;
            Opacity = 0.5;
        }

        /// <summary>Gets or sets one edge.</summary>
        public double Value1
        {
            get => (double)GetValue(Value1Property);
            set => SetValue(Value1Property, value);
        }

        /// <summary>Gets or sets the other edge.</summary>
        public double Value2
        {
            get => (double)GetValue(Value2Property);
            set => SetValue(Value2Property, value);
        }

        /// <summary>Gets or sets the fill.</summary>
        public Brush Fill
        {
            get => (Brush)GetValue(FillProperty);
            set => SetValue(FillProperty, value);
        }

        /// <summary>The band's corners in data coordinates, for the visible rectangle.</summary>
        protected abstract Tuple<Point, Point> GetCorners(DataRect visible);

        /// <inheritdoc />
        protected override void OnRenderCore(DrawingContext dc, RenderState state)
        {
            if (state.Visible.IsEmpty)
            {
                return;
            }
            var transform = GetTransform();
            var corners = GetCorners(state.Visible);
            dc.DrawRectangle(Fill, null, new Rect(corners.Item1.DataToScreen(transform), corners.Item2.DataToScreen(transform)));
        }
    }

    /// <summary>
    /// A band between two Y values, across the plot's width.
    /// </summary>
    public class HorizontalRange : RangeHighlight
    {
        /// <inheritdoc />
        protected override Tuple<Point, Point> GetCorners(DataRect visible) =>
            Tuple.Create(new Point(visible.XMin, Value1), new Point(visible.XMax, Value2));
    }

    /// <summary>
    /// A band between two X values, across the plot's height.
    /// </summary>
    public class VerticalRange : RangeHighlight
    {
        /// <inheritdoc />
        protected override Tuple<Point, Point> GetCorners(DataRect visible) =>
            Tuple.Create(new Point(Value1, visible.YMin), new Point(Value2, visible.YMax));
    }

    /// <summary>
    /// Converts a colour to a solid brush and back.
    /// </summary>
    public class ColorToBrushConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is Color color ? new SolidColorBrush(color) : null;

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is SolidColorBrush brush ? (object)brush.Color : DependencyProperty.UnsetValue;
    }
}
