/*
 * Pans the image in an ImageViewer by dragging, or zooms it when Control is held during the drag.
 * A press records the start and previous mouse positions and begins a drag. Each move divides the
 * pixel distance since the previous position by the zoom taken from the viewer transform, then
 * either shifts the viewer origin by that amount or zooms about the start point. Releasing the
 * button or leaving the viewer ends the drag, and a locked viewer ignores presses and moves. The
 * cursor follows the viewer's locked state and is refreshed when the viewer is replaced or reports
 * a change to its locked or locked-cursor property.
 */
using System.ComponentModel;
using System.Windows.Input;

namespace NORVOLOR.Mustang.Controls.ImageViewers.EditorTools
{
    public class PanTool : EditorTool
    {
        #region Private Fields

        private bool dragging = false;
        private System.Windows.Point startPoint;
        private System.Windows.Point previousPoint;

        #endregion Private Fields

        #region Protected Methods

        /// <summary>
        /// Moves the PropertyChanged subscription from the old viewer to the new one, so a replaced
        /// viewer no longer updates this tool's cursor, then sets the cursor for the new viewer.
        /// </summary>
        protected override void OnImageViewerChanged(ImageViewer oldValue, ImageViewer newValue)
        {
            base.OnImageViewerChanged(oldValue, newValue);

            if (oldValue != null)
            {
                oldValue.PropertyChanged -= OnImageViewerPropertyChanged;
            }

            if (newValue != null)
            {
                newValue.PropertyChanged += OnImageViewerPropertyChanged;
            }

            UpdateCursor();
        }

        private void OnImageViewerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == ImageViewer.LockedProperty.Name
                || e.PropertyName == ImageViewer.LockedCursorProperty.Name)
            {
                UpdateCursor();
            }
        }

        private static bool IsControlKeyDown
        {
            get
            {
                return (Keyboard.Modifiers & ModifierKeys.Control) != 0;
            }
        }

        private void UpdateCursor()
        {
            ImageViewer viewer = ImageViewer;
            // With no viewer or a locked one, the viewer's locked cursor is used when it is set
            // and not None; otherwise the No cursor shows. An unlocked viewer gets the Hand
            // cursor.
            if (viewer == null || ImageViewer.GetLocked(viewer))
            {
                if (viewer != null)
                {
                    var lockedCursor = ImageViewer.GetLockedCursor(viewer);
                    if (lockedCursor != null
                        && lockedCursor != Cursors.None)
                    {
                        Cursor = lockedCursor;
                        return;
                    }
                }

                Cursor = Cursors.No;
            }
            else
            {
                Cursor = Cursors.Hand;
            }
        }

        /// <summary>
        /// Unlike the base, which marks the event handled, this override leaves it unhandled.
        /// </summary>
        public override void MouseEnter(MouseEventArgs e)
        {
        }

        public override void MouseLeave(MouseEventArgs e)
        {
            // Ends any drag, so moves after re-entering do nothing until a new press.
            dragging = false;
        }

        public override void MouseMove(MouseEventArgs e)
        {
            if (!dragging)
            {
                return;
            }
            ImageViewer viewer = ImageViewer;
            if (viewer == null) return;
            // Make sure SetOrigin will work
            if (ImageViewer.GetLocked(viewer))
                return;

            var matrix = ImageViewer.GetTransform(viewer).Value;
            // The square root of the absolute determinant is the linear scale of the transform: a
            // uniform scale of 2 gives determinant 4 and zoomFactor 2, so a 10-pixel move becomes
            // 5 units.
            double zoomFactor = System.Math.Sqrt(System.Math.Abs(matrix.Determinant));

            var currentPoint = Mouse.GetPosition(viewer);
            // Measured from the previous move, not from the press, so each step applies only the
            // new motion.
            var uv = (currentPoint - previousPoint) / zoomFactor;
            previousPoint = currentPoint;

            if (!IsControlKeyDown)
            {
                // The visible field starts at the origin, so lowering origin X when the mouse
                // moves right shows content further left, and the image follows the cursor.
                System.Windows.Point origin = ImageViewer.GetOrigin(viewer) - uv;
                ImageViewer.SetOrigin(viewer, origin);
            }
            else
            {
                // Horizontal motion sets the zoom step: uv.X of 0.1 gives 0.7 and zooms in, while
                // -0.1 gives 1.3 and zooms out. A step of a third of a unit or more to the right
                // gives zero or less and is skipped.
                double scaleFactor = 1 - uv.X * 3;
                if (scaleFactor > 0)
                {
                    ZoomAboutPoint(scaleFactor, startPoint);
                }
            }
        }

        public override void MouseDown(MouseButtonEventArgs e)
        {
            var viewer = ImageViewer;
            if (viewer == null) return;
            // Make sure SetOrigin will work
            if (ImageViewer.GetLocked(viewer))
                return;

            // startPoint stays fixed for the whole drag as the zoom centre, while previousPoint
            // advances with each move.
            startPoint = Mouse.GetPosition(viewer);
            previousPoint = startPoint;
            dragging = true;
        }

        public override void MouseUp(MouseButtonEventArgs e)
        {
            dragging = false;
        }

        public override void MouseDoubleClick(MouseButtonEventArgs e)
        {
        }

        #endregion Protected Methods
    }
}
