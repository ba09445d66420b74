/*
 * Lets a click on the microscope viewer pick a user annotation under the pointer, and otherwise
 * clears every selection and hands the click to the inherited tool's handling; the cursor turns to
 * a hand over selectable annotations.
 */
using System.Windows.Input;
using NORVOLOR.Mustang.Controls.ImageViewers.EditorTools;


namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools
{
    public class PointerTool : PanTool
    {
        public PointerTool()
        {
        }
        /// <summary>
        /// Yields null when the viewer is not a MicroscopeImageViewerBase, so MouseDown then
        /// ignores clicks entirely.
        /// </summary>
        public MicroscopeImageViewerBase ImageViewer { get { return base.ImageViewer as MicroscopeImageViewerBase; } }
        public override void MouseDown(MouseButtonEventArgs e)
        {
            if (ImageViewer != null)
            {
                if (ImageViewer.CanSelectUserAnnotation(e.GetPosition(this.ImageViewer)))
                {
                    ImageViewer.SelectUserAnnotation(e.GetPosition(this.ImageViewer));
                }
                else
                {
                    ImageViewer.UnselectAllAnnotations();
                    // Reached only on empty space, after deselection.
                    base.MouseDown(e);
                }
            }
        }

        public override void OnQueryCursor(QueryCursorEventArgs e)
        {
            if (ImageViewer != null && ImageViewer.CanSelectUserAnnotation(e.GetPosition(this.ImageViewer)))
            {
                e.Cursor = Mustang.Controls.Cursors.Hand;
                e.Handled = true;
            }
            else
            {
                // Also covers a null viewer.
                base.OnQueryCursor(e);
            }
        }
    }

}
