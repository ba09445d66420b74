using System.Windows;

namespace NORVOLOR.Mustang.Data.Image.Annotations
{
    /// <summary>
    /// A fiducial mark placed on the image at Marker.
    /// </summary>
    public class FiducialMarkerAnnotation : AnnotationBase
    {
        private Point marker;

        public Point Marker
        {
            get { return marker; }
            set { SetProperty(ref marker, value, nameof(Marker)); }
        }

        public override bool HitTest(Point point, double tolerance)
        {
            return (point - Marker).Length <= tolerance;
        }
    }
}
