using System.Linq;
using System.Windows;
using NORVOLOR.Mustang.Data.Image.Annotations;
using NORVOLOR.Mustang.Data.Regions;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope
{
    /// <summary>
    /// An image viewer for microscope images: it shows the selected region and lets the user pick
    /// the annotations drawn on the image.
    /// </summary>
    public class MicroscopeImageViewerBase : ImageViewer
    {
        /// <summary>How near, in pixels, a click must come to an annotation to pick it.</summary>
        public const double AnnotationHitTolerance = 4;

        public static readonly DependencyProperty ShowUserAnnotationsProperty = DependencyProperty.Register(
            nameof(ShowUserAnnotations), typeof(bool), typeof(MicroscopeImageViewerBase), new FrameworkPropertyMetadata(true));

        public static readonly DependencyProperty SelectionProperty = DependencyProperty.Register(
            nameof(Selection), typeof(RegionBase), typeof(MicroscopeImageViewerBase), new FrameworkPropertyMetadata(null));

        /// <summary>Raised by the selection tools when the user completes a selection.</summary>
        public static readonly RoutedEvent SelectionCompletedEvent = EventManager.RegisterRoutedEvent(
            "SelectionCompleted", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MicroscopeImageViewerBase));

        public event RoutedEventHandler SelectionCompleted
        {
            add { AddHandler(SelectionCompletedEvent, value); }
            remove { RemoveHandler(SelectionCompletedEvent, value); }
        }

        /// <summary>Whether the user's annotations are shown and may be picked or added.</summary>
        public bool ShowUserAnnotations
        {
            get { return (bool)GetValue(ShowUserAnnotationsProperty); }
            set { SetValue(ShowUserAnnotationsProperty, value); }
        }

        /// <summary>The selected region of the image, in image units.</summary>
        public RegionBase Selection
        {
            get { return (RegionBase)GetValue(SelectionProperty); }
            set { SetValue(SelectionProperty, value); }
        }

        // The editor tools reach the viewer's attached properties through their typed viewer.
        public new Point GetOrigin(DependencyObject viewer) => ImageViewer.GetOrigin(viewer);

        public new void SetOrigin(DependencyObject viewer, Point origin) => ImageViewer.SetOrigin(viewer, origin);

        public new System.Windows.Media.Transform GetTransform(DependencyObject viewer) => ImageViewer.GetTransform(viewer);

        public new bool GetLocked(DependencyObject viewer) => ImageViewer.GetLocked(viewer);

        public new bool GetFixed(DependencyObject viewer) => ImageViewer.GetFixed(viewer);

        /// <summary>Whether a user annotation lies under the viewer point.</summary>
        public bool CanSelectUserAnnotation(Point position)
        {
            return FindUserAnnotation(position) != null;
        }

        /// <summary>Selects the topmost user annotation under the viewer point, and no other.</summary>
        public void SelectUserAnnotation(Point position)
        {
            var annotation = FindUserAnnotation(position);
            UnselectAllAnnotations();
            if (annotation != null)
            {
                annotation.Selected = true;
            }
        }

        public void UnselectAllAnnotations()
        {
            var annotations = DisplayImage?.UserAnnotations;
            if (annotations == null)
            {
                return;
            }

            foreach (var annotation in annotations)
            {
                annotation.Selected = false;
            }
        }

        /// <summary>
        /// The last drawn (topmost) annotation within the hit tolerance of the viewer point, which
        /// is taken back to image units through the inverse of the viewer's transform.
        /// </summary>
        private AnnotationBase FindUserAnnotation(Point position)
        {
            var annotations = DisplayImage?.UserAnnotations;
            var inverse = GetTransform(this)?.Inverse;
            if (!ShowUserAnnotations || annotations == null || inverse == null)
            {
                return null;
            }

            var imagePoint = inverse.Transform(position);
            double tolerance = inverse.TransformBounds(new Rect(0, 0, AnnotationHitTolerance, 0)).Width;
            return annotations.LastOrDefault(a => a.HitTest(imagePoint, tolerance));
        }
    }
}
