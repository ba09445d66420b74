using System.Windows;

namespace NORVOLOR.Mustang.Data.Regions
{
    /// <summary>
    /// A rectangle scanned as lines, vertical or horizontal ones.
    /// </summary>
    public class LineRectangleRegion : RectangleRegion
    {
        public LineRectangleRegion(Point location, Size size, bool vertical) : base(location, size)
        {
            Vertical = vertical;
        }

        public bool Vertical { get; }
    }
}
