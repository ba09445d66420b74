// Stand-in for DynamicDataDisplay (not served by any registry): rectangles in data space and the
// transforms between data, viewport and screen coordinates, as the controls call them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>
    /// A rectangle in data or viewport space; Y grows upwards.
    /// </summary>
    public struct DataRect : IEquatable<DataRect>
    {
        /// <summary>Initializes a rectangle from its lower-left corner and size.</summary>
        public DataRect(double xMin, double yMin, double width, double height)
        {
            XMin = xMin;
            YMin = yMin;
            Width = width;
            Height = height;
        }

        /// <summary>Initializes the rectangle spanned by two corners.</summary>
        public DataRect(Point point1, Point point2)
            : this(Math.Min(point1.X, point2.X), Math.Min(point1.Y, point2.Y),
                   Math.Abs(point2.X - point1.X), Math.Abs(point2.Y - point1.Y))
        {
        }

        /// <summary>The empty rectangle.</summary>
        public static DataRect Empty => new DataRect(double.PositiveInfinity, double.PositiveInfinity, double.NegativeInfinity, double.NegativeInfinity);

        /// <summary>Gets or sets the left edge.</summary>
        public double XMin { get; set; }

        /// <summary>Gets or sets the bottom edge.</summary>
        public double YMin { get; set; }

        /// <summary>Gets or sets the width.</summary>
        public double Width { get; set; }

        /// <summary>Gets or sets the height.</summary>
        public double Height { get; set; }

        /// <summary>Gets the right edge.</summary>
        public double XMax => IsEmpty ? double.NegativeInfinity : XMin + Width;

        /// <summary>Gets the top edge.</summary>
        public double YMax => IsEmpty ? double.NegativeInfinity : YMin + Height;

        /// <summary>Gets whether the rectangle is empty.</summary>
        public bool IsEmpty => Width < 0 || Height < 0 || double.IsNaN(Width) || double.IsNaN(Height);

        /// <summary>Gets or sets the lower-left corner.</summary>
        public Point Location
        {
            get => new Point(XMin, YMin);
            set
            {
                XMin = value.X;
                YMin = value.Y;
            }
        }

        /// <summary>Gets the size.</summary>
        public Size Size => IsEmpty ? Size.Empty : new Size(Width, Height);

        /// <summary>Converts to a WPF rectangle with the same numbers.</summary>
        public Rect ToRect() => IsEmpty ? Rect.Empty : new Rect(XMin, YMin, Width, Height);

        /// <summary>Tells whether the two rectangles overlap.</summary>
        public bool IntersectsWith(DataRect other) => ToRect().IntersectsWith(other.ToRect());

        /// <summary>The smallest rectangle holding both.</summary>
        public static DataRect Union(DataRect rect1, DataRect rect2)
        {
            if (rect1.IsEmpty)
            {
                return rect2;
            }
            if (rect2.IsEmpty)
            {
                return rect1;
            }
            return (DataRect)Rect.Union(rect1.ToRect(), rect2.ToRect());
        }

        /// <summary>Converts a WPF rectangle.</summary>
        public static implicit operator DataRect(Rect rect) =>
            rect.IsEmpty ? Empty : new DataRect(rect.X, rect.Y, rect.Width, rect.Height);

        /// <inheritdoc />
        public bool Equals(DataRect other) =>
            (IsEmpty && other.IsEmpty) ||
            (XMin == other.XMin && YMin == other.YMin && Width == other.Width && Height == other.Height);

        /// <inheritdoc />
        public override bool Equals(object obj) => obj is DataRect other && Equals(other);

        /// <inheritdoc />
        public override int GetHashCode() => IsEmpty ? 0 : ToRect().GetHashCode();
    }

    /// <summary>
    /// Maps data coordinates to viewport coordinates (for example a logarithmic or flipped axis).
    /// </summary>
    public abstract class DataTransform
    {
        /// <summary>Data to viewport.</summary>
        public abstract Point DataToViewport(Point pt);

        /// <summary>Viewport to data.</summary>
        public abstract Point ViewportToData(Point pt);
    }

    /// <summary>
    /// Data and viewport coordinates are the same.
    /// </summary>
    public sealed class IdentityTransform : DataTransform
    {
        /// <inheritdoc />
        public override Point DataToViewport(Point pt) => pt;

        /// <inheritdoc />
        public override Point ViewportToData(Point pt) => pt;
    }

    /// <summary>
    /// A data transform given by two functions.
    /// </summary>
    public sealed class LambdaDataTransform : DataTransform
    {
        private readonly Func<Point, Point> dataToViewport;
        private readonly Func<Point, Point> viewportToData;

        /// <summary>Initializes the transform from its two directions.</summary>
        public LambdaDataTransform(Func<Point, Point> dataToViewport, Func<Point, Point> viewportToData)
        {
            this.dataToViewport = dataToViewport ?? throw new ArgumentNullException(nameof(dataToViewport));
            this.viewportToData = viewportToData ?? throw new ArgumentNullException(nameof(viewportToData));
        }

        /// <inheritdoc />
        public override Point DataToViewport(Point pt) => dataToViewport(pt);

        /// <inheritdoc />
        public override Point ViewportToData(Point pt) => viewportToData(pt);
    }

    /// <summary>
    /// Maps between data, the visible viewport rectangle and the screen rectangle it is drawn in.
    /// </summary>
    public sealed class CoordinateTransform
    {
        private CoordinateTransform(DataRect visibleRect, Rect screenRect, DataTransform dataTransform)
        {
            VisibleRect = visibleRect;
            ScreenRect = screenRect;
            DataTransform = dataTransform;
        }

        /// <summary>Gets the visible viewport rectangle.</summary>
        public DataRect VisibleRect { get; }

        /// <summary>Gets the screen rectangle.</summary>
        public Rect ScreenRect { get; }

        /// <summary>Gets the data transform.</summary>
        public DataTransform DataTransform { get; }

        /// <summary>The unit square on a one-pixel screen, with no data transform.</summary>
        public static CoordinateTransform CreateDefault() =>
            new CoordinateTransform(new DataRect(0, 0, 1, 1), new Rect(0, 0, 1, 1), new IdentityTransform());

        /// <summary>The same data transform between other rectangles.</summary>
        public CoordinateTransform WithRects(DataRect visibleRect, Rect screenRect) =>
            new CoordinateTransform(visibleRect, screenRect, DataTransform);

        /// <summary>The same rectangles with another data transform.</summary>
        public CoordinateTransform WithDataTransform(DataTransform dataTransform) =>
            new CoordinateTransform(VisibleRect, ScreenRect, dataTransform ?? new IdentityTransform());

        /// <summary>Viewport to screen; Y is flipped so that larger values are higher.</summary>
        public Point ViewportToScreen(Point pt)
        {
            var x = ScreenRect.Left + (pt.X - VisibleRect.XMin) / VisibleRect.Width * ScreenRect.Width;
            var y = ScreenRect.Bottom - (pt.Y - VisibleRect.YMin) / VisibleRect.Height * ScreenRect.Height;
            return new Point(x, y);
        }

        /// <summary>Screen to viewport.</summary>
        public Point ScreenToViewport(Point pt)
        {
            var x = VisibleRect.XMin + (pt.X - ScreenRect.Left) / ScreenRect.Width * VisibleRect.Width;
            var y = VisibleRect.YMin + (ScreenRect.Bottom - pt.Y) / ScreenRect.Height * VisibleRect.Height;
            return new Point(x, y);
        }

        /// <summary>Data to screen.</summary>
        public Point DataToScreen(Point pt) => ViewportToScreen(DataTransform.DataToViewport(pt));

        /// <summary>Screen to data.</summary>
        public Point ScreenToData(Point pt) => DataTransform.ViewportToData(ScreenToViewport(pt));
    }

    /// <summary>
    /// Conversions of points and rectangles through the transforms.
    /// </summary>
    public static class CoordinateExtensions
    {
        /// <summary>Data to screen.</summary>
        public static Point DataToScreen(this Point pt, CoordinateTransform transform) => transform.DataToScreen(pt);

        /// <summary>Screen to data.</summary>
        public static Point ScreenToData(this Point pt, CoordinateTransform transform) => transform.ScreenToData(pt);

        /// <summary>Screen to viewport.</summary>
        public static Point ScreenToViewport(this Point pt, CoordinateTransform transform) => transform.ScreenToViewport(pt);

        /// <summary>Transforms many data points to the screen.</summary>
        public static List<Point> DataToScreenAsList(this CoordinateTransform transform, IEnumerable<Point> points) =>
            points.Select(transform.DataToScreen).ToList();

        /// <summary>Transforms data points to the viewport.</summary>
        public static IEnumerable<Point> DataToViewport(this IEnumerable<Point> points, DataTransform transform) =>
            points.Select(transform.DataToViewport);

        /// <summary>Scales a rectangle about a point by a ratio (above one zooms out).</summary>
        public static DataRect Zoom(this DataRect rect, Point to, double ratio)
        {
            return new DataRect(to.X - (to.X - rect.XMin) * ratio, to.Y - (to.Y - rect.YMin) * ratio,
                                rect.Width * ratio, rect.Height * ratio);
        }
    }

    /// <summary>
    /// Small numeric helpers.
    /// </summary>
    public static class MathHelper
    {
        /// <summary>True for a number that is neither infinite nor NaN.</summary>
        public static bool IsFinite(double d) => !double.IsNaN(d) && !double.IsInfinity(d);

        /// <summary>True for NaN.</summary>
        public static bool IsNaN(double d) => double.IsNaN(d);
    }
}

namespace Microsoft.Research.DynamicDataDisplay.Common
{
    /// <summary>
    /// Conversions of WPF rectangles.
    /// </summary>
    public static class RectExtensions
    {
        /// <summary>Converts a WPF rectangle.</summary>
        public static DataRect ToDataRect(this Rect rect) => rect;
    }
}
