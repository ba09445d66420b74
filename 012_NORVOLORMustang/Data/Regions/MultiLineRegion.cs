using System.Windows;

namespace NORVOLOR.Mustang.Data.Regions
{
    /// <summary>
    /// A rectangle scanned as several lines.
    /// </summary>
    public class MultiLineRegion : RectangleRegion
    {
        public MultiLineRegion(Point location, Size size) : base(location, size)
        {
        }
    }
}
