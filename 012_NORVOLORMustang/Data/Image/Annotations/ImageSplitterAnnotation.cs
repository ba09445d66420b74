using System;
using System.Windows;

namespace NORVOLOR.Mustang.Data.Image.Annotations
{
    /// <summary>
    /// A horizontal line at Position (an image Y) that splits the image in two, moved by the user.
    /// </summary>
    public class ImageSplitterAnnotation : AnnotationBase
    {
        /// <summary>How near a point must come to the line to pick it.</summary>
        public const double SelectionTolerance = 0.01;

        private double position;

        public double Position
        {
            get { return position; }
            set { SetProperty(ref position, value, nameof(Position)); }
        }

        public bool IsSelected(Point point)
        {
            return HitTest(point, SelectionTolerance);
        }

        public void SetPosition(double y)
        {
            Position = y;
        }

        public override bool HitTest(Point point, double tolerance)
        {
            return Math.Abs(point.Y - Position) <= tolerance;
        }
    }
}
