using System.Windows;

namespace NORVOLOR.Mustang.Data.Regions
{
    /// <summary>
    /// A rectangular region.
    /// </summary>
    public class RectangleRegion : RegionBase
    {
        public RectangleRegion()
        {
        }

        public RectangleRegion(Point location, Size size)
        {
            Rectangle = new Rect(location, size);
        }

        /// <summary>The rectangle between the corners (x1, y1) and (x2, y2).</summary>
        public RectangleRegion(double x1, double y1, double x2, double y2)
        {
            Rectangle = new Rect(new Point(x1, y1), new Point(x2, y2));
        }

        public Rect Rectangle { get; set; }

        public override Rect BoundingBox => Rectangle;
    }
}
