/*
 * Declares the draggable point control for editor tools, along with the update handler, tool
 * target and position constraint contracts that go with it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;

namespace NORVOLOR.Mustang.Controls.Annotations
{
  /// <summary>
  /// A control point of an editor tool that the user drags with the mouse.
  /// </summary>
  public class DraggablePoint : System.Windows.Controls.Primitives.Thumb
  {
  }

  /// <summary>
  /// Handler that receives the DraggablePoint concerned by an annotation update.
  /// </summary>
  public delegate void AnnotationUpdateHandler(DraggablePoint draggablePoint);

  [SuppressMessage("Design", "CA1063:Implement IDisposable Correctly", Justification = "Adheres to Interface events of Microsoft.Research.DynamicDataDisplay")]
  public interface IToolTarget
  {
    event MouseButtonEventHandler MouseDown;
    event MouseEventHandler MouseEnter;
    event MouseEventHandler MouseLeave;
    event MouseButtonEventHandler MouseLeftButtonDown;
    event MouseButtonEventHandler MouseLeftButtonUp;
    event MouseEventHandler MouseMove;
    event MouseButtonEventHandler MouseRightButtonDown;
    event MouseButtonEventHandler MouseRightButtonUp;
    event MouseButtonEventHandler MouseUp;
    event MouseWheelEventHandler MouseWheel;
    event EventHandler TransformUpdated;
    Point LogicalToPhysicalCoordinates(Point point);
    Point PhysicalToLogicalCoordinates(Point point);
  }

  /// <summary>
  /// Takes a proposed point and returns the point to use in its place.
  /// </summary>
  public delegate Point PositionConstraintHandler(Point point);
}
