/*
 * Holds a scan line's vertical position, optional left and right end positions, colour and an
 * integer tag as WPF dependency properties, so each value can be bound, styled or animated and
 * raises the normal dependency-property change notifications.
 */
using System.Windows;
using System.Windows.Media;
using NORVOLOR.Mustang.Data.Image.Annotations;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.Annotations
{
  public class CroppableScanLineAnnotation : DependencyObject
  {
    public double? ScanLineLeftPosition
    {
      get { return (double?)GetValue(ScanLineLeftPositionProperty); }
      set { SetValue(ScanLineLeftPositionProperty, value); }
    }

    /// <summary>
    /// Registered with no metadata, so the value starts as null and no change callback runs; the
    /// right and Y positions follow the same pattern.
    /// </summary>
    public static readonly
        DependencyProperty ScanLineLeftPositionProperty =
        DependencyProperty.Register("ScanLineLeftPosition", typeof(double?), typeof(CroppableScanLineAnnotation));

    public double? ScanLineRightPosition
    {
      get { return (double?)GetValue(ScanLineRightPositionProperty); }
      set { SetValue(ScanLineRightPositionProperty, value); }
    }

    public static readonly
        DependencyProperty ScanLineRightPositionProperty =
        DependencyProperty.Register("ScanLineRightPosition", typeof(double?), typeof(CroppableScanLineAnnotation));

    public double? ScanLineYPosition
    {
      get { return (double?)GetValue(ScanLineYPositionProperty); }
      set { SetValue(ScanLineYPositionProperty, value); }
    }

    public static readonly
        DependencyProperty ScanLineYPositionProperty =
        DependencyProperty.Register("ScanLineYPosition", typeof(double?), typeof(CroppableScanLineAnnotation));

    public Color ScanLineColor
    {
      get { return ((Color?)GetValue(ScanLineColorProperty)).GetValueOrDefault(); }
      set { SetValue(ScanLineColorProperty, value); }
    }

    /// <summary>
    /// Registered as Color? with no default, so the getter yields the default Color while no colour
    /// has been set.
    /// </summary>
    public static readonly
        DependencyProperty ScanLineColorProperty =
        DependencyProperty.Register("ScanLineColor", typeof(Color?), typeof(CroppableScanLineAnnotation));

    /// <summary>
    /// Registered as int with no metadata, so it reads 0 until set.
    /// </summary>
    public int Tag
    {
      get { return (int)GetValue(TagProperty); }
      set { SetValue(TagProperty, value); }
    }

    public static readonly
        DependencyProperty TagProperty =
        DependencyProperty.Register("Tag", typeof(int), typeof(CroppableScanLineAnnotation));

  }
}
