/*
 * Selects montage fields by clicking, drags the selected fields with the left button, nudges them
 * with the arrow keys, and pans with the middle button through the inherited pan tool. A left
 * press on an unselected field selects only that field, and Control toggles the field. A press on
 * a field that is already selected keeps the group so it can be dragged together; if that press is
 * released without movement, the selection narrows to that field. Middle-button events are
 * rewritten as left-button events, because the base pan logic only reacts to the left button.
 */
using System.Windows;
using System.Windows.Input;



namespace NORVOLOR.Mustang.Controls.Automation.EditTools
{
    public class SelectMontageViewerTool : PanAutomationViewerTool
    {
        /// <summary>
        /// These are separate from the base class's private fields of the same names; the base pan
        /// logic keeps its own copies.
        /// </summary>
        private Point startMousePos;
        private Point previousMousePos;
        /// <summary>
        /// Set when any drag step happens between press and release. It decides whether the release
        /// ends a drag or narrows the selection.
        /// </summary>
        private bool haveMoved;
        private bool wasSelectedUnderMouse;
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
            MontageViewer montage = (MontageViewer)sender;

            Point mp = e.GetPosition(sender);
            // Sampled before this press changes the selection, so the release can tell whether the
            // press landed on a field that was already selected.
            wasSelectedUnderMouse = montage.IsSelectedAt(mp);
            wasCtrlModifierUsed = ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control);


            if (e.ChangedButton == MouseButton.Left)
            {
                IsToolActive = sender.CaptureMouse();
                if (wasCtrlModifierUsed)
                {
                    montage.ToggleSelectedItem(mp);
                }
                else if (!wasSelectedUnderMouse)
                {
                    montage.SelectOnlyAt(mp);
                }
                startMousePos = mp;
                previousMousePos = mp;
                haveMoved = false;
            }
            else if (e.ChangedButton == MouseButton.Right)
            {
                // A right press keeps an existing selection under the pointer, or any selection
                // when Control is held; otherwise it selects only the field under the pointer.
                if ((!wasCtrlModifierUsed) && (!wasSelectedUnderMouse))
                {
                    montage.SelectOnlyAt(mp);
                }
            }
            else if (e.ChangedButton == MouseButton.Middle)
            {
                panMode = true;
                // The base sets IsToolActive from the capture result, which lets OnMouseMove send
                // moves to panning while panMode is set.
                base.OnMouseDown(sender, new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Left));
            }
        }

        public override void OnMouseMove(IAutomationViewer sender, MouseEventArgs e)
        {
            MontageViewer montage = (MontageViewer)sender;

            if (IsToolActive)
            {
                if (panMode)
                {
                    base.OnMouseMove(sender, new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Left));
                }
                else
                {
                    Point mp = e.GetPosition(sender);

                    double dx = mp.X - previousMousePos.X;
                    double dy = mp.Y - previousMousePos.Y;

                    montage.DragSelectedFields(dx, dy);

                    previousMousePos = mp;
                    haveMoved = true;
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

                // EndDraggingFields runs once after the series of DragSelectedFields steps to
                // finish the move.
                if (haveMoved)
                {
                    montage.EndDraggingFields();
                }
                else if (wasSelectedUnderMouse && !wasCtrlModifierUsed)
                {
                    montage.SelectOnlyAt(startMousePos);
                }
            }
            else if (e.ChangedButton == MouseButton.Middle)
            {
                panMode = false;
                base.OnMouseUp(sender, new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Left));
            }
        }

        public override void OnKeyDown(IAutomationViewer sender, KeyEventArgs e)
        {
            MontageViewer montage = (MontageViewer)sender;

            // Arrow keys move the selection one unit in viewer coordinates as a complete drag.
            // They are ignored during a mouse drag. Any other key still calls both methods, with
            // an offset of zero.
            if (!IsToolActive)
            {
                double dx = 0;
                double dy = 0;

                if (e.Key == Key.Down)
                {
                    dy = 1;
                }
                else if (e.Key == Key.Up)
                {
                    dy = -1;
                }
                else if (e.Key == Key.Right)
                {
                    dx = 1;
                }
                else if (e.Key == Key.Left)
                {
                    dx = -1;
                }

                montage.DragSelectedFields(dx, dy);
                montage.EndDraggingFields();
            }
        }
    }
}
