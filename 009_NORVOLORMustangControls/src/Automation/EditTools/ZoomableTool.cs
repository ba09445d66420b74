/*
 * Zooms the viewer about the pointer by a fixed factor of 1.5 for each wheel event: in for a
 * positive delta, out otherwise. Wheel input is ignored while the tool is in the middle of a drag.
 */
using System.Windows;
using System.Windows.Input;

namespace NORVOLOR.Mustang.Controls.Automation.EditTools
{
    public abstract class ZoomableTool : AutomationEditToolBase
    {
        private const double ZoomScaleFactor = 1.5;

        public override void OnMouseWheel(IAutomationViewer sender, MouseWheelEventArgs e)
        {
            if (IsToolActive)
            {
                return;
            }

            Point p = e.GetPosition(sender);
            if (e.Delta > 0)
            {
                // wheel scrolling up. Zoom In
                sender.ZoomIn(ZoomScaleFactor, p);
            }
            else
            {
                // wheel scrolling down. Zoom Out
                sender.ZoomOut(ZoomScaleFactor, p);
            }
        }
    }
}
