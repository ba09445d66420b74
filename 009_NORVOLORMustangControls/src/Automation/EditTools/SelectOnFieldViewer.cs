/*
 * Reports a left click on a field viewer area through AreaClicked, and marks it as multi-select
 * when either Control key is held at release. Middle-button drags pan through the inherited pan
 * tool. The area is looked up at the release point, not the press point, and only if the left
 * press captured the mouse. Every release clears the active flag and releases capture, whichever
 * button it was.
 */
using System;
using System.Windows;
using System.Windows.Input;

using NORVOLOR.Mustang.Automation.AreasAndLayouts;



namespace NORVOLOR.Mustang.Controls.Automation.EditTools
{
    public class SelectOnFieldViewer : PanAutomationViewerTool
    {
        private bool isPanning;

        /// <summary>
        /// Raised once for each left release over an area; it is not raised when no area is under
        /// the pointer.
        /// </summary>
        public event EventHandler<AreaSelectedEventArgs> AreaClicked;



        public override string EditToolTitle
        {
            get
            {
                return Properties.Resources.EditToolTitleSelectArea;
            }
        }

        public override Cursor GetCursor()
        {
            return Cursors.Arrow;
        }

        public override void OnMouseDown(IAutomationViewer sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                IsToolActive = sender.CaptureMouse();
            }
            else if (e.ChangedButton == MouseButton.Middle)
            {
                isPanning = true;
                // The pan base only reacts to the left button, so the middle press is passed on as
                // a left press. This also sets IsToolActive from the capture result.
                base.OnMouseDown(sender, new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Left, e.StylusDevice));
            }
        }

        public override void OnMouseUp(IAutomationViewer sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                if (IsToolActive)
                {
                    Point mp = e.GetPosition(sender);

                    AreaBase area = ((FieldViewer)sender).GetAreaAtMousePoint(mp);
                    if (area != null)
                    {
                        bool multiSelect = false;
                        if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                        {
                            multiSelect = true;
                        }

                        if (AreaClicked != null)
                        {
                            AreaClicked(this, new AreaSelectedEventArgs(area, multiSelect));
                        }
                    }
                }
            }
            else if (e.ChangedButton == MouseButton.Middle)
            {
                if (IsToolActive)
                {
                    isPanning = false;
                    base.OnMouseUp(sender, new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Left, e.StylusDevice));
                }
            }

            IsToolActive = false;
            sender.ReleaseMouseCapture();
        }

        public override void OnMouseMove(IAutomationViewer sender, MouseEventArgs e)
        {
            // Moves are forwarded only while panning, so a left-button drag does nothing until
            // release.
            if (isPanning)
            {
                base.OnMouseMove(sender, e);
            }
        }
    }
}
