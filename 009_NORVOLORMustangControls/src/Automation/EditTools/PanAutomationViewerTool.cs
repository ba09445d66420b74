/*
 * Pans the viewer while the left button is held, or zooms it when Control is held during the drag.
 * A left press arms the tool only if mouse capture succeeds. Each move sends the viewer the step
 * since the previous move, and a left release disarms the tool and releases capture. Mouse-wheel
 * zoom comes from the base class and is skipped while a drag is active.
 */
using System;
using System.Windows;
using System.Windows.Input;



namespace NORVOLOR.Mustang.Controls.Automation.EditTools
{
    public class PanAutomationViewerTool : ZoomableTool
    {
        private Point startMousePos;
        private Point previousMousePos;

        private static bool IsControlKeyDown
        {
            get { return (Keyboard.Modifiers & ModifierKeys.Control) != 0; }
        }

        public override string EditToolTitle
        {
            get
            {
                return Properties.Resources.EditToolTitlePanAutomation;
            }
        }

        public override Cursor GetCursor()
        {
            return Cursors.Pan;
        }

        public override void OnMouseDown(IAutomationViewer sender, MouseButtonEventArgs e)
        {
            Point mp = e.GetPosition(sender);

            if (e.ChangedButton == MouseButton.Left)
            {
                IsToolActive = sender.CaptureMouse();
                startMousePos = mp;
                previousMousePos = mp;
            }
        }

        public override void OnMouseUp(IAutomationViewer sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && IsToolActive)
            {
                IsToolActive = false;
                sender.ReleaseMouseCapture();
            }
        }

        public override void OnMouseMove(IAutomationViewer sender, MouseEventArgs e)
        {
            if (IsToolActive)
            {
                Point mp = e.GetPosition(sender);
                double dx = mp.X - previousMousePos.X;
                double dy = mp.Y - previousMousePos.Y;

                if (!IsControlKeyDown)
                {
                    sender.MoveView(dx, dy);
                }
                else if (dx != 0)
                {
                    // Only horizontal movement counts, and the zoom centres on the press point. A
                    // step of dx pixels gives a factor of 1 + |dx|/400, so 40 pixels right zooms
                    // in by 1.1 and 40 pixels left zooms out by 1.1.
                    double zoomFactor = 1 + Math.Abs(dx / 400);

                    if (dx > 0)
                    {
                        sender.ZoomIn(zoomFactor, startMousePos);
                    }
                    else
                    {
                        sender.ZoomOut(zoomFactor, startMousePos);
                    }
                }

                previousMousePos = mp;
            }
        }
    }
}
