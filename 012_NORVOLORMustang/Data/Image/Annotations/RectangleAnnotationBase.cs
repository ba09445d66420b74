/*
 * Gives box-shaped annotations their bounds and fill colour; setters notify only on real changes,
 * and subclasses' hit tests read Left, Top, Width and Height.
 */
using System.Windows;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Data.Image.Annotations
{
    /// <summary>
    /// A shape drawn by the user in a rectangle (Left, Top, Width, Height), filled with its
    /// background colour.
    /// </summary>
    public abstract class RectangleAnnotationBase : AnnotationBase
    {
        /// <summary>
        /// Nothing keeps width or height positive; with zero size InRectangle still hits within the
        /// tolerance, while InEllipse returns false once a half-size plus tolerance is zero or
        /// less.
        /// </summary>
        private double left, top, width, height;
        private Color backgroundColor = Colors.Transparent;

        public double Left
        {
            get { return left; }
            set { SetProperty(ref left, value, nameof(Left)); }
        }

        public double Top
        {
            get { return top; }
            set { SetProperty(ref top, value, nameof(Top)); }
        }

        public double Width
        {
            get { return width; }
            set { SetProperty(ref width, value, nameof(Width)); }
        }

        public double Height
        {
            get { return height; }
            set { SetProperty(ref height, value, nameof(Height)); }
        }

        public Color BackgroundColor
        {
            get { return backgroundColor; }
            set { SetProperty(ref backgroundColor, value, nameof(BackgroundColor)); }
        }
    }
}
