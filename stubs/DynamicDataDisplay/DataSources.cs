// Stand-in for DynamicDataDisplay (not served by any registry): point data sources that map
// items of any type to points.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay.DataSources
{
    /// <summary>
    /// Walks the points of a data source.
    /// </summary>
    public interface IPointEnumerator : IDisposable
    {
        /// <summary>Moves to the next point.</summary>
        bool MoveNext();

        /// <summary>Gets the current point.</summary>
        void GetCurrent(ref Point p);
    }

    /// <summary>
    /// A source of points.
    /// </summary>
    public interface IPointDataSource
    {
        /// <summary>Starts a walk over the points.</summary>
        IPointEnumerator GetEnumerator(DependencyObject context);

        /// <summary>Raised when the data changes.</summary>
        event EventHandler DataChanged;
    }

    /// <summary>
    /// Points taken from a sequence of items through mappings.
    /// </summary>
    public class EnumerableDataSource<T> : IPointDataSource
    {
        private Func<T, double> xMapping;
        private Func<T, double> yMapping;
        private Func<T, Point> xyMapping;

        /// <summary>Initializes the source.</summary>
        public EnumerableDataSource(IEnumerable<T> data)
        {
            Data = data ?? throw new ArgumentNullException(nameof(data));
        }

        /// <summary>Raised when the data changes.</summary>
        public event EventHandler DataChanged;

        /// <summary>Gets the items.</summary>
        public IEnumerable<T> Data { get; }

        /// <summary>Gets the mapping from an item to its point.</summary>
        public Func<T, Point> XYMapping => xyMapping ?? (t => new Point(xMapping(t), yMapping(t)));

        /// <summary>Sets the mapping of X.</summary>
        public void SetXMapping(Func<T, double> mapping) => xMapping = mapping ?? throw new ArgumentNullException(nameof(mapping));

        /// <summary>Sets the mapping of Y.</summary>
        public void SetYMapping(Func<T, double> mapping) => yMapping = mapping ?? throw new ArgumentNullException(nameof(mapping));

        /// <summary>Sets the mapping to a point.</summary>
        public void SetXYMapping(Func<T, Point> mapping) => xyMapping = mapping ?? throw new ArgumentNullException(nameof(mapping));

        /// <summary>Raises DataChanged.</summary>
        public void RaiseDataChanged() => DataChanged?.Invoke(this, EventArgs.Empty);

        /// <inheritdoc />
        public virtual IPointEnumerator GetEnumerator(DependencyObject context)
        {
            if (xyMapping == null && (xMapping == null || yMapping == null))
            {
                throw new InvalidOperationException("The mappings of the data source are not set.");
            }
            return new Enumerator(Data.GetEnumerator(), XYMapping);
        }

        private sealed class Enumerator : IPointEnumerator
        {
            private readonly IEnumerator<T> items;
            private readonly Func<T, Point> mapping;

            public Enumerator(IEnumerator<T> items, Func<T, Point> mapping)
            {
                this.items = items;
                this.mapping = mapping;
            }

            public bool MoveNext() => items.MoveNext();

            public void GetCurrent(ref Point p) => p = mapping(items.Current);

            public void Dispose() => items.Dispose();
        }
    }

    /// <summary>
    /// Reading all the points of a source.
    /// </summary>
    public static class DataSourceExtensions
    {
        /// <summary>Gets every point of the source.</summary>
        public static IList<Point> GetPoints(this IPointDataSource dataSource, DependencyObject context = null)
        {
            var points = new List<Point>();
            using (var enumerator = dataSource.GetEnumerator(context))
            {
                var point = new Point();
                while (enumerator.MoveNext())
                {
                    enumerator.GetCurrent(ref point);
                    points.Add(point);
                }
            }
            return points;
        }
    }

    /// <summary>
    /// Bounds of point sets.
    /// </summary>
    public static class BoundsHelper
    {
        /// <summary>The bounds of the points in viewport coordinates; finite points only.</summary>
        public static DataRect GetViewportBounds(IEnumerable<Point> dataPoints, DataTransform transform)
        {
            var viewportPoints = dataPoints.Select(transform.DataToViewport)
                                           .Where(p => MathHelper.IsFinite(p.X) && MathHelper.IsFinite(p.Y))
                                           .ToList();
            if (viewportPoints.Count == 0)
            {
                return DataRect.Empty;
            }
            var xMin = viewportPoints.Min(p => p.X);
            var yMin = viewportPoints.Min(p => p.Y);
            return new DataRect(xMin, yMin, viewportPoints.Max(p => p.X) - xMin, viewportPoints.Max(p => p.Y) - yMin);
        }
    }
}
