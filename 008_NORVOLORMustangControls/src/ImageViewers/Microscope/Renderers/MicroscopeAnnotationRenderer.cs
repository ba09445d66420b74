/*
 * Base of the microscope viewer's annotation renderers, holding the colour and line width they
 * draw with. A change to either property goes through the base renderer's shared
 * OnDrawingPropertyChanged callback.
 */
using System.Windows;
using System.Windows.Media;
using NORVOLOR.Mustang.Controls.Annotations;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.Renderers
{
    /// <summary>
    /// A renderer of the microscope viewer, drawing in one colour with one line width.
    /// </summary>
    public abstract class MicroscopeAnnotationRenderer : AnnotationRenderer
    {
        /// <summary>
        /// Defaults to yellow. UIPropertyMetadata carries no layout or render flags, so any redraw
        /// on change rests on the callback.
        /// </summary>
        public static readonly DependencyProperty ObjectColorProperty = DependencyProperty.Register(
            nameof(ObjectColor), typeof(Color), typeof(MicroscopeAnnotationRenderer),
            new UIPropertyMetadata(Colors.Yellow, OnDrawingPropertyChanged));

        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register(
            nameof(LineWidth), typeof(double), typeof(MicroscopeAnnotationRenderer),
            new UIPropertyMetadata(1.0, OnDrawingPropertyChanged));

        public Color ObjectColor
        {
            get { return (Color)GetValue(ObjectColorProperty); }
            set { SetValue(ObjectColorProperty, value); }
        }

        /// <summary>The line width in pixels.</summary>
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }

        /// <summary>The renderer's area in pixels.</summary>
        protected Rect CalculateViewBounds()
        {
            // The rectangle starts at the renderer's own origin, so a 300 × 200 renderer gives (0,
            // 0, 300, 200). Before layout, RenderSize is zero, and so is the rectangle.
            return new Rect(RenderSize);
        }
    }
}
