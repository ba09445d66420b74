/*
 * Declares the zoom, pan and mouse-capture operations that edit tools call on the viewer they act
 * on.
 */
using System.Windows;

namespace NORVOLOR.Mustang.Controls.Automation.EditTools
{
    public interface IAutomationViewer : IInputElement
    {
        bool ZoomIn(double factor, Point mousePos);
        bool ZoomOut(double factor, Point mousePos);
        void MoveView(double movePixelsX, double movePixelsY);
        bool CaptureMouse();
        void ReleaseMouseCapture();
    }
}
