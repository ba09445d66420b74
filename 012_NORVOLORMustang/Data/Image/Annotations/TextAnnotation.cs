using System.Windows;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Data.Image.Annotations
{
    /// <summary>
    /// A text at a position, with an arrow from the position (Arrow is the offset of its head).
    /// </summary>
    public class TextAnnotation : AnnotationBase
    {
        private string text;
        private Point position;
        private Point arrow;
        private Color fontColor = Colors.Yellow;
        private double fontSize = 12;

        public string Text
        {
            get { return text; }
            set { SetProperty(ref text, value, nameof(Text)); }
        }

        public Point Position
        {
            get { return position; }
            set { SetProperty(ref position, value, nameof(Position)); }
        }

        /// <summary>The arrow head, relative to the position.</summary>
        public Point Arrow
        {
            get { return arrow; }
            set { SetProperty(ref arrow, value, nameof(Arrow)); }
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

        /// <summary>True until the user has first finished editing the new annotation.</summary>
        public bool FirstCreated { get; set; }

        public override bool HitTest(Point point, double tolerance)
        {
            return AnnotationGeometry.DistanceToSegment(point, Position, Position + (Vector)Arrow) <= tolerance;
        }
    }
}
