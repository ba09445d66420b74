/*
 * Sends a point selection to the montage viewer on left release, along with whether Control was
 * held at the press, and pans with the middle button through the inherited pan tool. Middle-button
 * events are passed to the base as left-button events, because the base pan logic only responds to
 * the left button.
 */
using System.Windows;
using System.Windows.Input;



namespace NORVOLOR.Mustang.Controls.Automation.EditTools
{
    public class SelectPointMontageViewerTool : PanAutomationViewerTool
    {
        private bool wasCtrlModifierUsed;
        private bool panMode;

        public override Cursor GetCursor()
        {
            if (panMode)
            {
                return Cursors.Pan;
            }
            else
            {
                return Cursors.Arrow;
            }
        }

        public override void OnMouseDown(IAutomationViewer sender, MouseButtonEventArgs e)
        {
            // Captured at press time, so letting go of Control before the button still sends a
            // multi-select.
            wasCtrlModifierUsed = ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control);

            if (e.ChangedButton == MouseButton.Left)
            {
                IsToolActive = sender.CaptureMouse();
            }
            else if (e.ChangedButton == MouseButton.Middle)
            {
                panMode = true;
                base.OnMouseDown(sender, new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Left));
            }
        }

        public override void OnMouseMove(IAutomationViewer sender, MouseEventArgs e)
        {
            // Left drags do nothing between press and release; only panning reacts to movement.
            if (IsToolActive)
            {
                if (panMode)
                {
                    base.OnMouseMove(sender, new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Left));
                }
            }
        }

        public override void OnMouseUp(IAutomationViewer sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                IsToolActive = false;
                sender.ReleaseMouseCapture();

                MontageViewer montage = (MontageViewer)sender;

                Point mp = e.GetPosition(sender);
                // The release point, not the press point, is what gets selected.
                montage.SendSelectionEvent(mp, wasCtrlModifierUsed);
            }
            else if (e.ChangedButton == MouseButton.Middle)
            {
                panMode = false;
                base.OnMouseUp(sender, new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Left));
            }
        }
    }
}
