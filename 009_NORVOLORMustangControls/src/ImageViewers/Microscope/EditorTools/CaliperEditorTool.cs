/*
 * Lets the user drag out a caliper annotation on the microscope image. MouseDown creates a
 * zero-length caliper at the click point using the saved line and font settings, adds it to the
 * image's user annotations under a write lock, captures the mouse and starts dragging. MouseMove
 * moves only the end point while dragging. MouseUp discards the caliper if it never moved, then
 * ends the drag and raises the finished event. The cursor and every new caliper depend on
 * CanAddAnnotations, which also requires image data from a microscope acquisition area.
 */
using System.Windows;
using System.Windows.Input;
using NORVOLOR.Mustang.Controls.ImageViewers;
using NORVOLOR.Mustang.Controls.ImageViewers.Microscope.Properties;
using NORVOLOR.Mustang.Data;
using NORVOLOR.Mustang.Data.Image.Annotations;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools
{
    public class CaliperEditorTool : AnnotationTool
    {
        /// <summary>
        /// Caliper created by the latest MouseDown; MouseMove and MouseUp work on this instance.
        /// </summary>
        CaliperAnnotation calipers;

        public CaliperEditorTool()
        {
        }

        protected override void UpdateCursor()
        {
            Cursor = GetCursor();
        }

        Cursor GetCursor()
        {
            if (CanAddAnnotations)
                return NORVOLOR.Mustang.Controls.Cursors.Caliper;
            else
                return NORVOLOR.Mustang.Controls.Cursors.No;
        }

        public override void OnQueryCursor(QueryCursorEventArgs e)
        {
            e.Cursor = GetCursor();
            e.Handled = true; // prevent image viewer class from setting its default cursor
        }

        public override void MouseMove(MouseEventArgs e)
        {
            if (EditorVisual == null || ImageViewer == null)
                return;

            // Dragging is set in MouseDown only after calipers is assigned, so this check keeps
            // moves before a press away from the field.
            if (!Dragging)
                return;

            // While the viewer is fixed the end point stays put, but the drag itself continues
            // until MouseUp.
            if (NORVOLOR.Mustang.Controls.ImageViewers.ImageViewer.GetFixed(ImageViewer))
                return;

            Point ePos = GetTransformedPosition(e.GetPosition(EditorVisual));

            calipers.End = ePos;
        }

        public override void MouseDown(MouseButtonEventArgs e)
        {
            // Ignoring the extra press of a double-click keeps it from stacking a second caliper
            // on the first.
            if (e.ClickCount > 1)
                return;
            if (!CanAddAnnotations)
                return;

            Point ePos = GetTransformedPosition(e.GetPosition(EditorVisual));

            calipers = new CaliperAnnotation();
            calipers.LineWidth = MicroscopeImageViewerSettings.Default.LineWidth;
            calipers.LineColor = MicroscopeImageViewerSettings.Default.LineColor;
            calipers.FontColor = MicroscopeImageViewerSettings.Default.FontColor;
            calipers.FontSize = MicroscopeImageViewerSettings.Default.FontSize;
            calipers.Start = ePos;
            // Equal Start and End give a zero-length caliper until the mouse moves.
            calipers.End = ePos;

            using (ImageViewer.DisplayImage.UserAnnotations.WriteLock)
            {
                // don't set Annotation here, because that will raise the AnnotationFinished event below!
                ImageViewer.DisplayImage.UserAnnotations.Add(calipers);
            }
            // Capture keeps MouseMove and MouseUp coming even when the pointer leaves the viewer.
            ImageViewer.CaptureMouse();
            Annotation = calipers; // set Annotation to trigger event
            Dragging = true;
        }

        public override void MouseUp(MouseButtonEventArgs e)
        {
            if (!Dragging)
                return;

            if (CalipersNotMoved(e.GetPosition(EditorVisual)))
            {
                // not dragged? remove the annotation:
                using (ImageViewer.DisplayImage.UserAnnotations.WriteLock)
                {
                    ImageViewer.DisplayImage.UserAnnotations.Remove(calipers);
                }
            }

            // Capture is released and the finished event raised whether or not the caliper was
            // removed.
            ImageViewer.ReleaseMouseCapture();
            Dragging = false;
            OnAnnotationFinished();
        }

        private bool CalipersNotMoved(Point endPosition)
        {
            Point p1 = GetTransformedPosition(endPosition);

            // Exact point equality: returning to the precise start point also counts as not moved.
            return calipers.Start == p1;
        }

        protected override bool CanAddAnnotations
        {
            get
            {
                if (base.CanAddAnnotations)
                {
                    // Without image data there is no acquisition area to test.
                    if (ImageViewer.DisplayImage.ImageData == null)
                        return false;

                    // exclude non-microscope related area (overview area)
                    return ImageViewer.DisplayImage.ImageData.AcquisitionArea is MicroscopeAreaOfInterest;
                }
                return false;
            }
        }
    }
}
