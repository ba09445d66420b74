using System;
using System.Windows;

namespace NORVOLOR.Mustang.Data.Image.Annotations
{
    /// <summary>
    /// Which of the four calipers of a pair set a caliper is.
    /// </summary>
    public enum CaliperPairIdentifier
    {
        None,
        VerticalLeft,
        VerticalRight,
        HorizontalTop,
        HorizontalBottom,
    }

    /// <summary>
    /// One caliper of a pair set: a vertical line through Start.X or a horizontal one through
    /// Start.Y, moved across the image by the user.
    /// </summary>
    public class CaliperPairsAnnotation : AnnotationBase
    {
        /// <summary>How near a point must come to the line to pick it.</summary>
        public const double SelectionTolerance = 0.01;

        private Point start;

        public CaliperPairsAnnotation(CaliperPairIdentifier caliperIdentifier, Point start)
        {
            CaliperIdentifier = caliperIdentifier;
            this.start = start;
        }

        public CaliperPairIdentifier CaliperIdentifier { get; }

        public bool IsVertical => CaliperIdentifier == CaliperPairIdentifier.VerticalLeft || CaliperIdentifier == CaliperPairIdentifier.VerticalRight;

        public Point Start
        {
            get { return start; }
            set { SetProperty(ref start, value, nameof(Start)); }
        }

        /// <summary>Whether the point lies on the caliper's line.</summary>
        public bool IsSelected(Point point)
        {
            return HitTest(point, SelectionTolerance);
        }

        /// <summary>Moves the line through the point: only X moves a vertical caliper, only Y a horizontal one.</summary>
        public void SetPosition(Point point)
        {
            Start = IsVertical ? new Point(point.X, Start.Y) : new Point(Start.X, point.Y);
        }

        public override bool HitTest(Point point, double tolerance)
        {
            return Math.Abs(IsVertical ? point.X - Start.X : point.Y - Start.Y) <= tolerance;
        }
    }
}
