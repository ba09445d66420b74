using System.Windows;

namespace NORVOLOR.Mustang.Data.Image.Annotations
{
    /// <summary>
    /// A rectangle drawn by the user.
    /// </summary>
    public class RectangleAnnotation : RectangleAnnotationBase
    {
        public override bool HitTest(Point point, double tolerance)
        {
            return AnnotationGeometry.InRectangle(point, Left, Top, Width, Height, tolerance);
        }
    }
}
