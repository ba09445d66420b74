using System.Windows;
using System.Windows.Media;
using NORVOLOR.Mustang.Controls.ImageViewers;

namespace NORVOLOR.Mustang.Controls.Annotations
{
    /// <summary>
    /// An element that draws an annotation over an image. Transform (image units to pixels) and
    /// ImageRectangle are inherited from the enclosing ImageViewer; a change to a drawing property
    /// redraws it.
    /// </summary>
    public abstract class AnnotationRendererBase : FrameworkElement
    {
        public static readonly DependencyProperty TransformProperty = ImageViewer.TransformProperty.AddOwner(
            typeof(AnnotationRendererBase), new FrameworkPropertyMetadata(Transform.Identity,
                FrameworkPropertyMetadataOptions.Inherits, OnDrawingPropertyChanged));

        public static readonly DependencyProperty ImageRectangleProperty = ImageViewer.ImageRectangleProperty.AddOwner(
            typeof(AnnotationRendererBase), new FrameworkPropertyMetadata(Rect.Empty,
                FrameworkPropertyMetadataOptions.Inherits, OnDrawingPropertyChanged));

        protected AnnotationRendererBase()
        {
            IsHitTestVisible = false;
        }

        public Transform Transform
        {
            get { return (Transform)GetValue(TransformProperty); }
            set { SetValue(TransformProperty, value); }
        }

        /// <summary>Where the image is drawn, in image units.</summary>
        public Rect ImageRectangle
        {
            get { return (Rect)GetValue(ImageRectangleProperty); }
            set { SetValue(ImageRectangleProperty, value); }
        }

        /// <summary>Draws the annotation in the viewer's pixels.</summary>
        public virtual void Draw(DrawingContext drawingContext)
        {
        }

        /// <summary>Draws the renderer again.</summary>
        public void RefreshDrawing()
        {
            InvalidateVisual();
        }

        protected static void OnDrawingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as AnnotationRendererBase)?.RefreshDrawing();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Draw(drawingContext);
        }
    }
}
