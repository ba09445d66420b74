using System.Windows;

namespace NORVOLOR.Mustang.Data.Image.Annotations
{
    /// <summary>
    /// An ellipse, inscribed in its rectangle, drawn by the user.
    /// </summary>
    public class EllipseAnnotation : RectangleAnnotationBase
    {
        public override bool HitTest(Point point, double tolerance)
        {
            return AnnotationGeometry.InEllipse(point, Left, Top, Width, Height, tolerance);
        }
    }
}
