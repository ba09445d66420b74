/*
 * Contract for an interactive image-viewer tool. It has a settable transform, viewer, editor
 * visual and adorner layer, plus Load and Unload. It has one method for each mouse, wheel, cursor
 * and key input it handles. ZoomAboutPoint takes a scale factor and a pixel position, and
 * GetTransformedPosition returns a position for a given point.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls.ImageViewers.EditorTools
{
  public interface IEditorTool
  {
    Transform Transform { get; set; }

    ImageViewer ImageViewer { get; set; }

    UIElement EditorVisual { get; set; }

    UIElement AdornerLayer { get; set; }

    void Unload();

    void Load();

    void MouseEnter(MouseEventArgs e);

    void MouseLeave(MouseEventArgs e);

    void MouseMove(MouseEventArgs e);

    void MouseDown(MouseButtonEventArgs e);

    void MouseUp(MouseButtonEventArgs e);

    void MouseMiddleButtonUp(MouseButtonEventArgs e);

    void MouseDoubleClick(MouseButtonEventArgs e);

    void OnQueryCursor(QueryCursorEventArgs e);

    void OnMouseWheel(MouseWheelEventArgs e);

    void KeyDown(KeyEventArgs e);

    void KeyUp(KeyEventArgs e);

    void MouseMiddleButtonDown(MouseEventArgs e);

    void MouseRightButtonDown(MouseEventArgs e);

    void ZoomAboutPoint(double scaleFactor, Point pixelPosition);

    Point GetTransformedPosition(Point arg);
  }
}
