/*
 * Draws the selected region and the display image's user annotations over the base image viewer,
 * mapping image units to viewer pixels through the viewer's transform. Hit tests go the other way,
 * through that transform's inverse. When DisplayImage changes, OnPropertyChanged moves the change
 * handlers from the old annotation collection to the new one, so an added, removed or edited
 * annotation queues a redraw. Picking an annotation clears Selected on all of them and then sets
 * it on the topmost one under the point, which OnRender draws with a wider pen.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using NORVOLOR.Mustang.Collections;
using NORVOLOR.Mustang.Data.Image;
using NORVOLOR.Mustang.Data.Image.Annotations;
using NORVOLOR.Mustang.Data.Regions;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope
{
    /// <summary>
    /// An image viewer for microscope images: it draws the selected region and the user's
    /// annotations over the image, and lets the user pick the annotations.
    /// </summary>
    public class MicroscopeImageViewerBase : ImageViewer
    {
        /// <summary>How near, in pixels, a click must come to an annotation to pick it.</summary>
        public const double AnnotationHitTolerance = 4;

        /// <summary>
        /// Defaults to true. AffectsRender makes a toggle redraw the viewer.
        /// </summary>
        public static readonly DependencyProperty ShowUserAnnotationsProperty = DependencyProperty.Register(
            nameof(ShowUserAnnotations), typeof(bool), typeof(MicroscopeImageViewerBase),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// A null selection draws nothing.
        /// </summary>
        public static readonly DependencyProperty SelectionProperty = DependencyProperty.Register(
            nameof(Selection), typeof(RegionBase), typeof(MicroscopeImageViewerBase),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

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
            // This uses the same lookup as SelectUserAnnotation, so it is false while annotations
            // are hidden or the transform cannot be inverted.
            return FindUserAnnotation(position) != null;
        }

        /// <summary>Selects the topmost user annotation under the viewer point, and no other.</summary>
        public void SelectUserAnnotation(Point position)
        {
            // The hit is found before anything is unselected, so a click on empty space still
            // clears the current selection.
            var annotation = FindUserAnnotation(position);
            UnselectAllAnnotations();
            if (annotation != null)
            {
                annotation.Selected = true;
            }
        }

        /// <summary>
        /// Clears Selected on every user annotation. It does nothing when there is no display image
        /// or no annotation collection.
        /// </summary>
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

        /// <summary>Draws the image, then the selection and the shown user annotations over it.</summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // The base draws the image first, so the overlays land on top of it.
            base.OnRender(drawingContext);
            var transform = GetTransform(this);
            var selectionPen = new Pen(Brushes.White, 1) { DashStyle = DashStyles.Dash };
            // The selection is drawn even when user annotations are hidden.
            DrawRegion(drawingContext, Selection, transform, selectionPen);

            var annotations = DisplayImage?.UserAnnotations;
            if (!ShowUserAnnotations || annotations == null)
            {
                return;
            }

            // Annotations are drawn in collection order, so later ones sit on top.
            // FindUserAnnotation relies on this by taking the last match.
            foreach (var annotation in annotations)
            {
                DrawAnnotation(drawingContext, annotation, transform);
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // The handlers on the old image's annotations are removed first, so the old image no
            // longer triggers redraws of this viewer.
            if (e.Property == DisplayImageProperty)
            {
                Watch((e.OldValue as IImageCorrection)?.UserAnnotations, false);
                Watch((e.NewValue as IImageCorrection)?.UserAnnotations, true);
            }
        }

        /// <summary>
        /// Each shape type is drawn in viewer pixels. A polyline with fewer than two points, a
        /// point without a beam position, and any other region type fall to the default case, which
        /// draws the region's bounding box unless that box is empty. For example, an ellipse
        /// rectangle (10,20,40,30) under a scale of 2 becomes the box (20,40,80,60), which gives
        /// centre (60,70) and radii 40 and 30.
        /// </summary>
        private static void DrawRegion(DrawingContext dc, RegionBase region, Transform transform, Pen pen)
        {
            switch (region)
            {
                case null:
                    return;
                case EllipseRegion ellipse:
                    var box = transform.TransformBounds(ellipse.Rectangle);
                    dc.DrawEllipse(null, pen, new Point(box.X + box.Width / 2, box.Y + box.Height / 2), box.Width / 2, box.Height / 2);
                    return;
                case LineRegion line:
                    dc.DrawLine(pen, transform.Transform(line.Start), transform.Transform(line.End));
                    return;
                // The last PathFigure argument closes the figure, so the last point is joined back
                // to the first.
                case PolyLineRegion polyLine when polyLine.Points.Count > 1:
                    var figure = new PathFigure(transform.Transform(polyLine.Points[0]),
                        polyLine.Points.Skip(1).Select(p => new LineSegment(transform.Transform(p), true)), true);
                    dc.DrawGeometry(null, pen, new PathGeometry(new[] { figure }));
                    return;
                // The cross reaches 5 viewer pixels each way from the beam position, so it keeps
                // its size at any zoom.
                case PointRegion point when point.BeamPosition.HasValue:
                    var centre = transform.Transform(point.BeamPosition.Value);
                    dc.DrawLine(pen, centre + new Vector(-5, 0), centre + new Vector(5, 0));
                    dc.DrawLine(pen, centre + new Vector(0, -5), centre + new Vector(0, 5));
                    return;
                default:
                    if (!region.BoundingBox.IsEmpty)
                    {
                        dc.DrawRectangle(null, pen, transform.TransformBounds(region.BoundingBox));
                    }

                    return;
            }
        }

        private static void DrawAnnotation(DrawingContext dc, AnnotationBase annotation, Transform transform)
        {
            // The pen width is in viewer pixels and does not scale with zoom. A selected
            // annotation is drawn 2 pixels wider, so a width of 1 becomes 3.
            var pen = new Pen(new SolidColorBrush(annotation.LineColor), annotation.Selected ? annotation.LineWidth + 2 : annotation.LineWidth);
            switch (annotation)
            {
                // Ellipse annotations match here as well. The EllipseAnnotation check below picks
                // the ellipse over the rectangle drawing.
                case RectangleAnnotationBase shape:
                    var box = transform.TransformBounds(new Rect(shape.Left, shape.Top, shape.Width, shape.Height));
                    var fill = new SolidColorBrush(shape.BackgroundColor);
                    if (shape is EllipseAnnotation)
                    {
                        dc.DrawEllipse(fill, pen, new Point(box.X + box.Width / 2, box.Y + box.Height / 2), box.Width / 2, box.Height / 2);
                    }
                    else
                    {
                        dc.DrawRectangle(fill, pen, box);
                    }

                    return;
                case TextAnnotation text:
                    var position = transform.Transform(text.Position);
                    // The arrow runs from Position to Position plus Arrow, both in image units.
                    // The text's top-left corner sits at Position, and null text is drawn as an
                    // empty string.
                    dc.DrawLine(pen, position, transform.Transform(text.Position + (Vector)text.Arrow));
                    dc.DrawText(new FormattedText(text.Text ?? string.Empty, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                        new Typeface("Segoe UI"), text.FontSize, new SolidColorBrush(text.FontColor), 1.0), position);
                    return;
                case CaliperAnnotation caliper:
                    dc.DrawLine(pen, transform.Transform(caliper.Start), transform.Transform(caliper.End));
                    return;
                case FiducialMarkerAnnotation marker:
                    // The marker is a circle with a fixed 4-pixel radius.
                    dc.DrawEllipse(null, pen, transform.Transform(marker.Marker), 4, 4);
                    return;
            }
        }

        /// <summary>Redraws when an annotation is added, removed or changed.</summary>
        private void Watch(LockingObservableCollection<AnnotationBase> annotations, bool watch)
        {
            // With watch set to false this only unsubscribes, which is how OnPropertyChanged
            // detaches the old image's annotations.
            if (annotations == null)
            {
                return;
            }

            foreach (var annotation in annotations)
            {
                // Removing the handler before adding it keeps each annotation subscribed at most
                // once, even if Watch runs twice on the same collection.
                annotation.PropertyChanged -= OnAnnotationChanged;
                if (watch)
                {
                    annotation.PropertyChanged += OnAnnotationChanged;
                }
            }

            annotations.CollectionChanged -= OnAnnotationsChanged;
            if (watch)
            {
                annotations.CollectionChanged += OnAnnotationsChanged;
            }
        }

        private void OnAnnotationsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Add events carry no OldItems and Remove events carry no NewItems, so the empty
            // arrays stand in for them. A Replace event carries both.
            foreach (AnnotationBase annotation in e.OldItems ?? new AnnotationBase[0])
            {
                annotation.PropertyChanged -= OnAnnotationChanged;
            }

            foreach (AnnotationBase annotation in e.NewItems ?? new AnnotationBase[0])
            {
                annotation.PropertyChanged += OnAnnotationChanged;
            }

            // The redraw is queued on the viewer's dispatcher rather than called directly, so
            // InvalidateVisual runs on the UI thread whichever thread raised the event.
            Dispatcher.BeginInvoke(new System.Action(InvalidateVisual));
        }

        private void OnAnnotationChanged(object sender, PropertyChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(new System.Action(InvalidateVisual));
        }

        /// <summary>
        /// The last drawn (topmost) annotation within the hit tolerance of the viewer point, which
        /// is taken back to image units through the inverse of the viewer's transform.
        /// </summary>
        private AnnotationBase FindUserAnnotation(Point position)
        {
            var annotations = DisplayImage?.UserAnnotations;
            // Inverse is null when the transform cannot be inverted, such as at zero scale, and
            // then nothing can be hit.
            var inverse = GetTransform(this)?.Inverse;
            if (!ShowUserAnnotations || annotations == null || inverse == null)
            {
                return null;
            }

            var imagePoint = inverse.Transform(position);
            // Maps the 4-pixel tolerance into image units using the horizontal scale. At a zoom of
            // 2 the inverse halves it, giving 2 image units.
            double tolerance = inverse.TransformBounds(new Rect(0, 0, AnnotationHitTolerance, 0)).Width;
            // LastOrDefault returns the topmost hit, because OnRender draws the annotations in
            // collection order.
            return annotations.LastOrDefault(a => a.HitTest(imagePoint, tolerance));
        }
    }
}
