using System.Windows;
using System.Windows.Media;
using NORVOLOR.Mustang.Data.Image;

namespace NORVOLOR.Mustang.Controls.ImageViewers
{
    /// <summary>
    /// Draws an image, and an overlay over it, at their image rectangles through the viewer's Transform,
    /// which it inherits (Layer registers the viewer's properties for it). VisibleRect is the part of the image in view, in image units.
    /// </summary>
    public class ImageBox : FrameworkElement
    {
        public static readonly DependencyProperty DisplayImageProperty = DependencyProperty.Register(
            nameof(DisplayImage), typeof(IImageCorrection), typeof(ImageBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty OverlayImageProperty = DependencyProperty.Register(
            nameof(OverlayImage), typeof(IImageCorrection), typeof(ImageBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public IImageCorrection DisplayImage
        {
            get { return (IImageCorrection)GetValue(DisplayImageProperty); }
            set { SetValue(DisplayImageProperty, value); }
        }

        public IImageCorrection OverlayImage
        {
            get { return (IImageCorrection)GetValue(OverlayImageProperty); }
            set { SetValue(OverlayImageProperty, value); }
        }

        /// <summary>
        /// The part of the image in view, in image units: as set (a montage shows only the part of
        /// a field inside its canvas, and the drawing is clipped to it), else what the transform
        /// shows of the box.
        /// </summary>
        public Rect VisibleRect
        {
            get
            {
                if (!visibleRect.IsEmpty)
                {
                    return visibleRect;
                }

                var inverse = ((Transform)GetValue(ImageViewer.TransformProperty)).Inverse;
                return inverse == null ? Rect.Empty : inverse.TransformBounds(new Rect(RenderSize));
            }
            set
            {
                visibleRect = value;
                InvalidateVisual();
            }
        }

        private Rect visibleRect = Rect.Empty;

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == ImageViewer.TransformProperty)
            {
                InvalidateVisual();
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.PushTransform((Transform)GetValue(ImageViewer.TransformProperty));
            if (!visibleRect.IsEmpty)
            {
                drawingContext.PushClip(new RectangleGeometry(visibleRect));
            }
            Draw(drawingContext, DisplayImage);
            Draw(drawingContext, OverlayImage);
            if (!visibleRect.IsEmpty)
            {
                drawingContext.Pop();
            }
            drawingContext.Pop();
        }

        /// <summary>Draws the corrected image at its image rectangle.</summary>
        internal static void Draw(DrawingContext drawingContext, IImageCorrection image)
        {
            var rect = ImageViewer.GetImageRectangle(image?.ImageData);
            if (image?.Bitmap != null && !rect.IsEmpty)
            {
                drawingContext.DrawImage(image.Bitmap, rect);
            }
        }
    }
}
