using System.Windows;

namespace NORVOLOR.Mustang.Data.Regions
{
    /// <summary>
    /// The ellipse inscribed in Rectangle.
    /// </summary>
    public class EllipseRegion : RectangleRegion
    {
        public EllipseRegion(Point location, Size size) : base(location, size)
        {
        }
    }
}
