/*
 * Base for microscope editor tools. It narrows the tool's viewer to MicroscopeImageViewerBase and
 * moves the event-subscription hooks from the old viewer to the new one whenever the viewer
 * changes. It also holds a dragging flag that Escape or the right mouse button clears after
 * calling CancelDragging.
 */
using System.Windows;
using System.Windows.Input;
using NORVOLOR.Mustang.Controls.ImageViewers;
using NORVOLOR.Mustang.Controls.ImageViewers.EditorTools;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools
{
    public abstract class MicroscopeImageEditorTool : EditorTool
    {
        private bool dragging;

        /// <summary>
        /// Gets or sets a value indicating whether the image is being dragged.
        /// </summary>
        /// <value><c>true</c> if the image is being dragged; else <c>false</c>.</value>
        public bool Dragging
        {
            get { return dragging; }
            set { dragging = value; }
        }

        public MicroscopeImageViewerBase ImageViewer
        {
            // Null when no viewer is set or the viewer is not a MicroscopeImageViewerBase.
            get { return base.ImageViewer as MicroscopeImageViewerBase; }
        }

        protected override void OnImageViewerChanged(ImageViewer oldValue, ImageViewer newValue)
        {
            base.OnImageViewerChanged(oldValue, newValue);

            // The old viewer is unhooked before the new one is hooked. Either hook can receive
            // null, so overrides must allow for it.
            UnsubscribeFromViewerEvents(oldValue as MicroscopeImageViewerBase);
            SubscribeToViewerEvents(newValue as MicroscopeImageViewerBase);
        }

        protected virtual void SubscribeToViewerEvents(MicroscopeImageViewerBase newValue)
        {
        }

        protected virtual void UnsubscribeFromViewerEvents(MicroscopeImageViewerBase oldValue)
        {
        }

        protected virtual void CancelDragging() { }

        public override void KeyDown(KeyEventArgs e)
        {
            if (this.EditorVisual == null)
                return;

            if (e.Key == Key.Escape && dragging)
            {
                // CancelDragging runs while the flag is still true, and the flag is cleared only
                // afterwards.
                this.CancelDragging();
                e.Handled = true;
                this.dragging = false;
            }
        }

        public override void MouseRightButtonDown(MouseEventArgs e)
        {
            if (this.EditorVisual == null)
                return;

            // Only a drag in progress is cancelled; otherwise the event stays unhandled for other
            // handlers.
            if (this.dragging)
            {
                this.CancelDragging();
                e.Handled = true;
                this.dragging = false;
            }
        }
    }
}
