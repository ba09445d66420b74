/*
 * Draws a rectangle annotation on the displayed image by dragging. The annotation gets the default
 * line settings and is added to the image's user annotations at mouse down, so it is visible from
 * the start. It is then resized on every move and on release, when OnAnnotationFinished is raised.
 * Mouse capture keeps the drag going if the cursor leaves the viewer.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Annotation = NORVOLOR.Mustang.Data.Image.Annotations;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools
{
    public sealed class RectangleEditorTool : AnnotationTool
    {
        /// <summary>
        /// Drag corners in transformed coordinates; start is set at mouse down and end follows the
        /// cursor.
        /// </summary>
        private Point start;
        private Point end;
        private Annotation.RectangleAnnotation rectangle;

        public RectangleEditorTool() : base()
        {
        }

        protected override void UpdateCursor()
        {
            // Shows the no-entry cursor when annotations cannot be added, matching the check that
            // blocks MouseDown.
            if (CanAddAnnotations)
                Cursor = Controls.Cursors.Rectangle;
            else
                Cursor = Controls.Cursors.No;
        }

        public override void Load()
        {
            Dragging = false;
            base.Load();
        }

        public override void MouseMove(MouseEventArgs e)
        {
            if (EditorVisual == null || ImageViewer == null)
                return;

            if (!Dragging)
                return;

            // While the viewer is fixed, the rectangle is not resized during the drag, but MouseUp
            // still sets it to the release point.
            if (ImageViewers.ImageViewer.GetFixed(ImageViewer))
                return;

            // Transforming the mouse coordinates into graphical ones.
            end = e.GetPosition(EditorVisual);
            end = GetTransformedPosition(end);

            CalculateRectangle();
            e.Handled = true;
        }

        public override void MouseDown(MouseButtonEventArgs e)
        {
            if (!CanAddAnnotations) return;

            // Transforming the mouse coordinates into graphical ones.
            start = e.GetPosition(EditorVisual);
            start = GetTransformedPosition(start);
            end = start;

            rectangle = new Annotation.RectangleAnnotation();

            // Must be created here because of where it is used in CalculateRectangle below
            rectangle.BackgroundColor = System.Windows.Media.Colors.Transparent;
            rectangle.LineWidth = MicroscopeImageViewerSettings.Default.LineWidth;
            rectangle.LineColor = MicroscopeImageViewerSettings.Default.LineColor;

            CalculateRectangle();
            // The collection is changed only while its write lock is held; the Add is the body of
            // this using statement.
            using (ImageViewer.DisplayImage.UserAnnotations.WriteLock)

                ImageViewer.DisplayImage.UserAnnotations.Add(rectangle);

            ImageViewer.CaptureMouse();
            Annotation = rectangle;
            Dragging = true;

            e.Handled = true;
        }

        public override void MouseUp(MouseButtonEventArgs e)
        {
            if (EditorVisual == null)
                return;

            if (!Dragging)
                return;

            end = e.GetPosition(EditorVisual);
            end = GetTransformedPosition(end);

            CalculateRectangle();

            ImageViewer.ReleaseMouseCapture();
            Dragging = false;

            e.Handled = true;
            OnAnnotationFinished();
        }

        private void CalculateRectangle()
        {
            // Works whichever way the drag went: from (10, 20) to (4, 30) it gives left 4, top 20,
            // width 6 and height 10.
            var top = Math.Min(start.Y, end.Y);
            var left = Math.Min(start.X, end.X);

            var width = Math.Abs(start.X - end.X);
            var height = Math.Abs(start.Y - end.Y);

            rectangle.Left = left;
            rectangle.Top = top;
            rectangle.Width = width;
            rectangle.Height = height;
        }        
    }
}
