using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using NORVOLOR.Mustang.Controls.ImageViewers.EditorTools;
using NORVOLOR.Mustang.Data.Image;

namespace NORVOLOR.Mustang.Controls.ImageViewers
{
    /// <summary>
    /// Shows an image and hands the mouse and keys to its editor tool. The visible field starts at
    /// Origin (image units) and is Baseline image units wide; Transform maps image units to the
    /// viewer's pixels. Origin, Baseline and Transform are inherited by the layers inside it.
    /// </summary>
    public class ImageViewer : Control, INotifyPropertyChanged
    {
        /// <summary>The top-left image point of the visible field.</summary>
        public static readonly DependencyProperty OriginProperty = DependencyProperty.RegisterAttached(
            "Origin", typeof(Point), typeof(ImageViewer),
            new FrameworkPropertyMetadata(new Point(), FrameworkPropertyMetadataOptions.Inherits, OnFieldChanged));

        /// <summary>The width of the visible field in image units.</summary>
        public static readonly DependencyProperty BaselineProperty = DependencyProperty.RegisterAttached(
            "Baseline", typeof(double), typeof(ImageViewer),
            new FrameworkPropertyMetadata(1d, FrameworkPropertyMetadataOptions.Inherits, OnFieldChanged));

        /// <summary>Image units to the viewer's pixels.</summary>
        public static readonly DependencyProperty TransformProperty = DependencyProperty.RegisterAttached(
            "Transform", typeof(Transform), typeof(ImageViewer),
            new FrameworkPropertyMetadata(Transform.Identity, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>A locked viewer is neither panned nor zoomed.</summary>
        public static readonly DependencyProperty LockedProperty = DependencyProperty.RegisterAttached(
            "Locked", typeof(bool), typeof(ImageViewer), new FrameworkPropertyMetadata(false));

        /// <summary>The cursor shown over a locked viewer.</summary>
        public static readonly DependencyProperty LockedCursorProperty = DependencyProperty.RegisterAttached(
            "LockedCursor", typeof(Cursor), typeof(ImageViewer), new FrameworkPropertyMetadata(null));

        /// <summary>A fixed viewer takes no new user annotations.</summary>
        public static readonly DependencyProperty FixedProperty = DependencyProperty.RegisterAttached(
            "Fixed", typeof(bool), typeof(ImageViewer), new FrameworkPropertyMetadata(false));

        /// <summary>Where the image is drawn, in image units.</summary>
        public static readonly DependencyProperty ImageRectangleProperty = DependencyProperty.RegisterAttached(
            "ImageRectangle", typeof(Rect), typeof(ImageViewer),
            new FrameworkPropertyMetadata(Rect.Empty, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>The image shown.</summary>
        public static readonly DependencyProperty DisplayImageProperty = DependencyProperty.Register(
            nameof(DisplayImage), typeof(IImageCorrection), typeof(ImageViewer),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnDisplayImageChanged));

        /// <summary>The tool that receives the mouse and keys.</summary>
        public static readonly DependencyProperty EditorToolProperty = DependencyProperty.Register(
            nameof(EditorTool), typeof(IEditorTool), typeof(ImageViewer),
            new FrameworkPropertyMetadata(null, OnEditorToolChanged));

        /// <summary>The image point marked by the shadow cursor; (-1, -1) for none.</summary>
        public static readonly DependencyProperty ShadowCursorPositionProperty = DependencyProperty.Register(
            nameof(ShadowCursorPosition), typeof(Point), typeof(ImageViewer), new FrameworkPropertyMetadata(new Point(-1, -1)));

        public static readonly DependencyProperty ShadowCursorVisibilityProperty = DependencyProperty.Register(
            nameof(ShadowCursorVisibility), typeof(Visibility), typeof(ImageViewer), new FrameworkPropertyMetadata(Visibility.Collapsed));

        static ImageViewer()
        {
            FocusableProperty.OverrideMetadata(typeof(ImageViewer), new FrameworkPropertyMetadata(true));
        }

        public ImageViewer()
        {
            InfoPopup = new Popup { AllowsTransparency = true, Placement = PlacementMode.Relative };
            SizeChanged += (s, e) => CalculateAndApplyTransform(this, ActualWidth);
        }

        /// <summary>Raised for every change of the viewer's dependency properties, by the property's name.</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The image shown.</summary>
        public IImageCorrection DisplayImage
        {
            get { return (IImageCorrection)GetValue(DisplayImageProperty); }
            set { SetValue(DisplayImageProperty, value); }
        }

        /// <summary>The tool that receives the mouse and keys; it is loaded when set and unloaded when replaced.</summary>
        public IEditorTool EditorTool
        {
            get { return (IEditorTool)GetValue(EditorToolProperty); }
            set { SetValue(EditorToolProperty, value); }
        }

        /// <summary>The image point marked by the shadow cursor; (-1, -1) for none.</summary>
        public Point ShadowCursorPosition
        {
            get { return (Point)GetValue(ShadowCursorPositionProperty); }
            set { SetValue(ShadowCursorPositionProperty, value); }
        }

        /// <summary>Whether the shadow cursor is shown.</summary>
        public Visibility ShadowCursorVisibility
        {
            get { return (Visibility)GetValue(ShadowCursorVisibilityProperty); }
            set { SetValue(ShadowCursorVisibilityProperty, value); }
        }

        /// <summary>The popup the information tools write into.</summary>
        public Popup InfoPopup { get; }

        // The accessors of the attached properties above.
        public static Point GetOrigin(DependencyObject d) => (Point)d.GetValue(OriginProperty);

        public static void SetOrigin(DependencyObject d, Point value) => d.SetValue(OriginProperty, value);

        public static double GetBaseline(DependencyObject d) => (double)d.GetValue(BaselineProperty);

        public static void SetBaseline(DependencyObject d, double value) => d.SetValue(BaselineProperty, value);

        public static Transform GetTransform(DependencyObject d) => (Transform)d.GetValue(TransformProperty);

        public static void SetTransform(DependencyObject d, Transform value) => d.SetValue(TransformProperty, value);

        public static bool GetLocked(DependencyObject d) => (bool)d.GetValue(LockedProperty);

        public static void SetLocked(DependencyObject d, bool value) => d.SetValue(LockedProperty, value);

        public static Cursor GetLockedCursor(DependencyObject d) => (Cursor)d.GetValue(LockedCursorProperty);

        public static void SetLockedCursor(DependencyObject d, Cursor value) => d.SetValue(LockedCursorProperty, value);

        public static bool GetFixed(DependencyObject d) => (bool)d.GetValue(FixedProperty);

        public static void SetFixed(DependencyObject d, bool value) => d.SetValue(FixedProperty, value);

        public static Rect GetImageRectangle(DependencyObject d) => (Rect)d.GetValue(ImageRectangleProperty);

        public static void SetImageRectangle(DependencyObject d, Rect value) => d.SetValue(ImageRectangleProperty, value);

        /// <summary>
        /// Sets the viewer's Transform from its Origin and Baseline for a view the given number of
        /// pixels wide: an image point p goes to (p - Origin) * width / Baseline.
        /// </summary>
        public static void CalculateAndApplyTransform(DependencyObject viewer, double width)
        {
            SetTransform(viewer, CalculateTransform(GetOrigin(viewer), GetBaseline(viewer), width));
        }

        /// <summary>
        /// The transform from image units to pixels of a view <paramref name="width"/> pixels wide
        /// that shows <paramref name="baseline"/> image units from <paramref name="origin"/>.
        /// </summary>
        public static MatrixTransform CalculateTransform(Point origin, double baseline, double width)
        {
            double scale = baseline > 0 && width > 0 ? width / baseline : 1;
            return new MatrixTransform(scale, 0, 0, scale, -origin.X * scale, -origin.Y * scale);
        }

        /// <summary>
        /// The image rectangle of the data: its offset and its pixel count times the pixel size.
        /// </summary>
        public static Rect GetImageRectangle(IImageData data)
        {
            if (data == null)
            {
                return Rect.Empty;
            }

            return new Rect(data.Offset.X, data.Offset.Y, data.ImageWidth * data.PixelSize, data.ImageHeight * data.PixelSize);
        }

        /// <summary>
        /// Draws the image through the transform, over a transparent background that takes the
        /// mouse everywhere in the viewer; a template's parts are drawn over it.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));
            drawingContext.PushTransform(GetTransform(this));
            ImageBox.Draw(drawingContext, DisplayImage);
            drawingContext.Pop();
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == TransformProperty && EditorTool != null)
            {
                EditorTool.Transform = (Transform)e.NewValue;
            }

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(e.Property.Name));
        }

        protected override void OnMouseEnter(MouseEventArgs e) => EditorTool?.MouseEnter(e);

        protected override void OnMouseLeave(MouseEventArgs e) => EditorTool?.MouseLeave(e);

        protected override void OnMouseMove(MouseEventArgs e) => EditorTool?.MouseMove(e);

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            Focus();
            if (EditorTool == null)
            {
                return;
            }

            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                EditorTool.MouseDoubleClick(e);
            }
            else if (e.ChangedButton == MouseButton.Middle)
            {
                EditorTool.MouseMiddleButtonDown(e);
            }
            else if (e.ChangedButton == MouseButton.Right)
            {
                EditorTool.MouseRightButtonDown(e);
            }
            else
            {
                EditorTool.MouseDown(e);
            }
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Middle)
            {
                EditorTool?.MouseMiddleButtonUp(e);
            }
            else
            {
                EditorTool?.MouseUp(e);
            }
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e) => EditorTool?.OnMouseWheel(e);

        protected override void OnQueryCursor(QueryCursorEventArgs e) => EditorTool?.OnQueryCursor(e);

        protected override void OnKeyDown(KeyEventArgs e) => EditorTool?.KeyDown(e);

        protected override void OnKeyUp(KeyEventArgs e) => EditorTool?.KeyUp(e);

        private static void OnFieldChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ImageViewer viewer)
            {
                CalculateAndApplyTransform(viewer, viewer.ActualWidth);
            }
        }

        private static void OnDisplayImageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (ImageViewer)d;
            var image = (IImageCorrection)e.NewValue;
            SetImageRectangle(viewer, GetImageRectangle(image?.ImageData));
        }

        private static void OnEditorToolChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (ImageViewer)d;
            if (e.OldValue is IEditorTool oldTool)
            {
                oldTool.Unload();
                oldTool.ImageViewer = null;
            }

            if (e.NewValue is IEditorTool newTool)
            {
                newTool.ImageViewer = viewer;
                newTool.EditorVisual = viewer;
                newTool.Transform = GetTransform(viewer);
                newTool.Load();
            }
        }
    }
}
