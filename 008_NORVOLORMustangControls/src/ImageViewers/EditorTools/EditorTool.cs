using log4net;
using log4net.Util;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Reactive.Linq;
using NORVOLOR.Mustang.Controls.Annotations;
using NORVOLOR.Mustang.Data.Image;

namespace NORVOLOR.Mustang.Controls.ImageViewers.EditorTools
{
    /// <summary>
    /// Base for tools that receive input forwarded from the viewer. Unless overridden, each mouse
    /// handler marks its event handled, so the event goes no further.
    /// </summary>
    public abstract class EditorTool : DependencyObject, IEditorTool
    {
        #region Private Fields

        private static readonly ILog Log = LogManager.GetLogger(
            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType
        );

        public static readonly DependencyProperty FieldWidthProperty =
            DependencyProperty.Register("FieldWidth", typeof(double), typeof(EditorTool));

        #endregion Private Fields

        #region Public Constructors

        protected EditorTool()
        {
            SetCurrentValue(ControlPointsProperty, new ObservableCollection<DraggablePoint>());
        }

        #endregion Public Constructors

        #region Public Properties

        [Category("Common Parameters")]
        [Description("The transform applied to the image contained in the ImageViewer that this editor applies to.")]
        public System.Windows.Media.Transform Transform
        {
            get
            {
                return GetValue(TransformProperty) as System.Windows.Media.Transform;
            }
            set
            {
                SetValue(TransformProperty, value);
            }
        }

        public static readonly DependencyProperty TransformProperty =
            DependencyProperty.Register("Transform", typeof(System.Windows.Media.Transform), typeof(EditorTool));

        /// <summary>
        /// Gets or sets the image viewing control on which this EditorTool acts.
        /// </summary>
        /// <value>The image viewer.</value>
        [Category("Common Parameters")]
        [Description("The ImageViewer that this editor applies to.")]
        public ImageViewer ImageViewer
        {
            get
            {
                return GetValue(ImageViewerProperty) as ImageViewer;
            }
            set
            {
                SetValue(ImageViewerProperty, value);
            }
        }

        /// <summary>
        /// The static callback forwards to a virtual instance method, which lets subclasses move
        /// their subscriptions from the old viewer to the new one.
        /// </summary>
        public static readonly DependencyProperty ImageViewerProperty =
           DependencyProperty.Register("ImageViewer", typeof(ImageViewer), typeof(EditorTool), new PropertyMetadata(OnImageViewerChanged));

        private static void OnImageViewerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editorTool = d as EditorTool;
            if (editorTool == null)
            {
                return;
            }

            editorTool.OnImageViewerChanged((ImageViewer)e.OldValue, (ImageViewer)e.NewValue);
        }

        protected virtual void OnImageViewerChanged(ImageViewer oldValue, ImageViewer newValue)
        {
        }

        [Category("Common Parameters")]
        [Description("The visual wrt which we are drawing.")]
        public UIElement EditorVisual
        {
            get
            {
                return GetValue(EditorVisualProperty) as UIElement;
            }
            set
            {
                SetValue(EditorVisualProperty, value);
            }
        }

        public static readonly DependencyProperty EditorVisualProperty =
            DependencyProperty.Register("EditorVisual", typeof(UIElement), typeof(EditorTool));

        /// <summary>
        /// Each tool receives its own collection in the constructor, so no two tools share one.
        /// </summary>
        public static readonly DependencyProperty ControlPointsProperty =
            DependencyProperty.Register("ControlPoints", typeof(ObservableCollection<DraggablePoint>), typeof(EditorTool),
                new PropertyMetadata(new ObservableCollection<DraggablePoint>()));

        [Category("Common Parameters")]
        [Description("A control to display control points")]
        public UIElement AdornerLayer
        {
            get
            {
                return (UIElement)GetValue(AdornerLayerProperty);
            }
            set
            {
                SetValue(AdornerLayerProperty, value);
            }
        }

        public static readonly DependencyProperty AdornerLayerProperty =
            DependencyProperty.Register("AdornerLayer", typeof(System.Windows.UIElement), typeof(EditorTool),
            new PropertyMetadata(null));

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Removes the EditorTool from the ImageViewer.
        /// </summary>
        public virtual void Unload()
        {
            // The tool runs the hooks only when it is loaded, so a repeated call does nothing.
            // IsLoaded changes between the two hooks: OnUnloading still sees true and OnUnloaded
            // sees false.
            if (IsLoaded)
            {
                OnUnloading();
                IsLoaded = false;
                OnUnloaded();
            }
        }

        /// <summary>
        /// Adds the tool to the current adorner layer.
        /// </summary>
        public virtual void Load()
        {
            // Mirrors Unload: OnLoading sees false and OnLoaded sees true. A second call does
            // nothing.
            if (!IsLoaded)
            {
                OnLoading();
                IsLoaded = true;
                OnLoaded();
            }
        }

        /// <summary>
        /// Registered read-only, so only the private setter in this class can change IsLoaded.
        /// </summary>
        public static readonly DependencyPropertyKey IsLoadedPropertyKey
            = DependencyProperty.RegisterReadOnly("IsLoaded", typeof(bool),
                typeof(EditorTool), new PropertyMetadata(false));

        /// <summary>
        /// Gets a value indicating whether the tool is loaded into the image viewer.
        /// </summary>
        /// <value><c>true</c> if this tool is loaded; otherwise, <c>false</c>.</value>
        public bool IsLoaded
        {
            get
            {
                return (bool)GetValue(IsLoadedPropertyKey.DependencyProperty);
            }
            private set
            {
                SetValue(IsLoadedPropertyKey, value);
            }
        }

        protected virtual void OnUnloading()
        {
        }

        protected virtual void OnUnloaded()
        {
        }

        protected virtual void OnLoading()
        {
        }

        protected virtual void OnLoaded()
        {
        }

        /// <summary>
        /// Called when a mouse enters the image viewer.
        /// </summary>
        public virtual void MouseEnter(MouseEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Called when the mouse leaves the image viewer.
        /// </summary>
        public virtual void MouseLeave(MouseEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Called when a mouse is moved over the image viewer.
        /// </summary>
        public virtual void MouseMove(MouseEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Called when a mouse button is pressed over the image viewer.
        /// </summary>
        public virtual void MouseDown(MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Called when a mouse button is released over the image viewer.
        /// </summary>
        public virtual void MouseUp(MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Called when a the middle mouse button is released over the image viewer.
        /// </summary>
        public virtual void MouseMiddleButtonUp(MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Called when a mouse button is double clicked over the image viewer.
        /// </summary>
        public virtual void MouseDoubleClick(MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        public virtual void OnQueryCursor(QueryCursorEventArgs e)
        {
            // Shows the cursor a subclass has chosen and stops other elements from replacing it.
            e.Cursor = Cursor;
            e.Handled = true;
        }

        public virtual void OnMouseWheel(MouseWheelEventArgs e)
        {
            // Make sure ZoomAboutPoint will work
            if (ImageViewer.GetLocked(ImageViewer))
                return;

            // A standard wheel notch is 120. One notch forward gives scale 0.9, which shrinks the
            // visible field by 10% (zoom in). One notch back gives about 1.11 (zoom out).
            double numClicks = e.Delta / 120.0;
            double scale = System.Math.Pow(0.9, numClicks);
            Point position = e.GetPosition(ImageViewer);
            ZoomAboutPoint(scale, position);
            e.Handled = true;
        }

        public virtual void KeyDown(KeyEventArgs e)
        {
        }

        public virtual void KeyUp(KeyEventArgs e)
        {
        }

        public virtual void MouseMiddleButtonDown(MouseEventArgs e)
        {
        }

        public virtual void MouseRightButtonDown(MouseEventArgs e)
        {
        }

        /// <summary>
        /// Zooms the ImageViewer.
        /// </summary>
        /// <param name="scaleFactor">The scale factor.</param>
        /// <param name="pixelPosition">The pixel position.</param>
        public void ZoomAboutPoint(double scaleFactor, Point pixelPosition)
        {
            // The lambda defers string formatting until debug logging is enabled.
            Log.DebugExt(() => FormattableString.Invariant($"ZoomAboutPoint scaleFactor {scaleFactor}, pixelPosition {pixelPosition}"));

            // Baseline is the visible width in image units; height follows the control's aspect
            // ratio. Example: baseline 100 on an 800x400 control gives height 50. ActualWidth must
            // be nonzero.
            double width = ImageViewer.GetBaseline(this.ImageViewer),
                height = width * this.ImageViewer.ActualHeight / this.ImageViewer.ActualWidth,
                newWidth, newHeight,
                dx, dy;

            Point origin = ImageViewer.GetOrigin(this.ImageViewer),
                newOrigin;

            newWidth = width * scaleFactor;
            newHeight = height * scaleFactor;

            // The visible field belongs to [origin.X, origin.X + width] x [origin.Y, origin.Y + height].
            // This zoom operation will cause it to belong to
            //     [origin.X + dx = newOrigin.X, newOrigin.X + newWidth] x [newOrigin.Y, newOrigin.Y + newHeight]
            // where newWidth = width * scale and newHeight = height * scale.
            // The pixel mouse position will be coincide with the image point
            // so origin.X + (pixelPosition.X) * width / this.ImageViewer.ActualWidth = newOrigin.X + (pixelPosition.X) * newWidth / this.ImageViewer.ActualWidth.
            // and dx is the displacement of the origin.

            dx = width * (1 - scaleFactor) * (pixelPosition.X / this.ImageViewer.ActualWidth);
            dy = height * (1 - scaleFactor) * (pixelPosition.Y / this.ImageViewer.ActualHeight);
            // Example: width 100, scale 0.9, cursor at x 400 of 800, so dx = 100 * 0.1 * 0.5 = 5.
            // The image point under the cursor stays at origin.X + 50 (5 + 90 * 0.5).
            newOrigin = new Point(
                origin.X + dx,
                origin.Y + dy
            );
            Log.DebugExt(() => FormattableString.Invariant($"ZoomAboutPoint origin {origin}, neworigin {newOrigin}, width {width}, newWidth {newWidth}"));
            Rect draw = ImageViewer.GetImageRectangle(ImageViewer);
            // A factor below 1 (zoom in) is always applied. Zooming out is applied only while the
            // new field stays under 20 times the drawn image width. If it is refused, neither
            // baseline nor origin changes.
            if (scaleFactor < 1.0 || newWidth < 20 * draw.Width)
            {
                ImageViewer.SetBaseline(ImageViewer, newWidth);
                ImageViewer.SetOrigin(this.ImageViewer, newOrigin);
            }
        }

        protected Cursor Cursor { get; set; }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Gets the position of a point arg transformed.
        /// </summary>
        public Point GetTransformedPosition(Point arg)
        {
            // Maps a viewer point back through the inverse transform, then clamps it into the
            // image's extent. Requires ImageViewer to be set. With no transform or no image data
            // it returns (0,0), which looks the same as a real point at the origin.
            if (Transform == null)
                return default(Point);

            IImageData imageDataForDisplay = null;
            var displayImage = ImageViewer.DisplayImage;
            if (displayImage != null)
                imageDataForDisplay = displayImage.ImageData;

            if (imageDataForDisplay == null)
            {
                return default(Point);
            }
            var inverted = Transform.Inverse;
            var returnValue = inverted.Transform(arg);
            // Extent is offset plus pixel count times pixel size. Example: offset (10,20), 100x50
            // pixels of size 0.5 gives x 10..60 and y 20..45, so x 70 clamps to 60.
            var geometryRectangle = new Rect(imageDataForDisplay.Offset.X, imageDataForDisplay.Offset.Y,
                imageDataForDisplay.ImageWidth * imageDataForDisplay.PixelSize,
                imageDataForDisplay.ImageHeight * imageDataForDisplay.PixelSize);
            returnValue.X = Math.Max(geometryRectangle.Left, Math.Min(returnValue.X, geometryRectangle.Right));
            returnValue.Y = Math.Max(geometryRectangle.Top, Math.Min(returnValue.Y, geometryRectangle.Bottom));
            return returnValue;
        }

        /// <summary>
        /// Calculate the scale factor dur to the transform
        /// </summary>
        /// <returns>the scale factor</returns>
        protected double CalculateScaleFactor()
        {
            // The square root of the determinant gives the linear scale: scale 2 on both axes
            // gives determinant 4 and result 2. A mirrored transform has a negative determinant,
            // for which Math.Sqrt returns NaN.
            return Math.Sqrt(Transform.Value.Determinant);
        }

        #endregion Protected Methods
    }

    /// <summary>
    /// Adds per-viewer subscriptions and a drag state. Escape or the right mouse button cancels an
    /// active drag.
    /// </summary>
    public abstract class ImageEditorTool : EditorTool
    {
        #region Private Fields

        private bool dragging;
        public bool Dragging { get { return dragging; } set { dragging = value; } }

        #endregion Private Fields

        #region Protected Methods

        protected override void OnImageViewerChanged(ImageViewer oldValue, ImageViewer newValue)
        {
            // Unsubscribes from the old viewer before subscribing to the new one, so the tool
            // listens to one viewer at most. Either argument may be null, so overrides must accept
            // null.
            base.OnImageViewerChanged(oldValue, newValue);
            UnsubscribeFromViewerEvents(oldValue);
            SubscribeToViewerEvents(newValue);
        }

        protected virtual void SubscribeToViewerEvents(ImageViewer newValue)
        {
        }

        protected virtual void UnsubscribeFromViewerEvents(ImageViewer oldValue)
        {
        }

        protected virtual void CancelDragging()
        {
        }

        public override void KeyDown(KeyEventArgs e)
        {
            // Without an EditorVisual, keys are ignored and a drag cannot be cancelled this way.
            if (EditorVisual == null)
            {
                return;
            }
            if (e.Key == Key.Escape && dragging)
            {
                // CancelDragging runs while the flag is still true, so the override can still see
                // that a drag was in progress.
                CancelDragging();
                e.Handled = true;
                dragging = false;
            }
        }

        public override void MouseRightButtonDown(MouseEventArgs e)
        {
            if (EditorVisual == null)
            {
                return;
            }

            if (dragging)
            {
                CancelDragging();
                e.Handled = true;
                dragging = false;
            }
        }

        #endregion Protected Methods
    }
}
