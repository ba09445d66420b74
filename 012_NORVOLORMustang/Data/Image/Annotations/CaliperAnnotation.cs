/*
 * Keeps a caliper's two end points and label font in image units; each setter raises
 * PropertyChanged through SetProperty only on a real change, and Length and HitTest are computed
 * from Start and End on each call.
 */
using System.Windows;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Data.Image.Annotations
{
    /// <summary>
    /// A measured line from Start to End, labelled with its length.
    /// </summary>
    public class CaliperAnnotation : AnnotationBase
    {
        private Point start, end;
        private Color fontColor = Colors.Yellow;
        private double fontSize = 12;

        public Point Start
        {
            get { return start; }
            set { SetProperty(ref start, value, nameof(Start)); }
        }

        public Point End
        {
            get { return end; }
            set { SetProperty(ref end, value, nameof(End)); }
        }

        public Color FontColor
        {
            get { return fontColor; }
            set { SetProperty(ref fontColor, value, nameof(FontColor)); }
        }

        public double FontSize
        {
            get { return fontSize; }
            set { SetProperty(ref fontSize, value, nameof(FontSize)); }
        }

        /// <summary>The measured length, in image units.</summary>
        public double Length => (End - Start).Length;

        /// <summary>
        /// Measures to the segment, not the whole line: with Start (0,0) and End (3,4), the point
        /// (3,0) lies 2.4 away, so it hits only when the tolerance is at least 2.4.
        /// </summary>
        public override bool HitTest(Point point, double tolerance)
        {
            return AnnotationGeometry.DistanceToSegment(point, Start, End) <= tolerance;
        }
    }
}
