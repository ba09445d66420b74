using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace NORVOLOR.Mustang.Data.Regions
{
    /// <summary>
    /// The polygon through Points, closed from the last point back to the first.
    /// </summary>
    public class PolyLineRegion : RegionBase
    {
        public PolyLineRegion()
        {
        }

        public PolyLineRegion(IEnumerable<Point> points)
        {
            Points.AddRange(points);
        }

        public List<Point> Points { get; } = new List<Point>();

        public override Rect BoundingBox => Points.Aggregate(Rect.Empty, (box, point) => Rect.Union(box, point));
    }
}
