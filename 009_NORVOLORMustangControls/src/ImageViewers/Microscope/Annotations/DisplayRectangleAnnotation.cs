/*
 * Exposes one Rect as the DisplayRectangle dependency property so it can be bound; with no
 * metadata it starts as a zero-sized Rect at the origin.
 */
using System.Windows;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.Annotations
{
  public class DisplayRectangleAnnotation : DependencyObject
  {
    public Rect DisplayRectangle
    {
      get { return (Rect)GetValue(DisplayRectangleProperty); }
      set { SetValue(DisplayRectangleProperty, value); }
    }

    public static readonly
        DependencyProperty DisplayRectangleProperty =
        DependencyProperty.Register("DisplayRectangle", typeof(Rect), typeof(DisplayRectangleAnnotation));
  }
}
