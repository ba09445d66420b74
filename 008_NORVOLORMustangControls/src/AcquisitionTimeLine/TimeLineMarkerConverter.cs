/*
 * Converts a marker width into a margin that shifts the marker left by half its width so it
 * centres on its position, and serves as its own markup extension.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace NORVOLOR.Mustang.Controls.AcquisitionTimeLine
{
  [ValueConversion(typeof(double), typeof(Thickness))]
  public class TimeLineMarkerConverter : MarkupExtension, IValueConverter
  {
    /// <summary>
    /// Lazy&lt;T&gt; builds the one shared converter on first use, and ProvideValue hands back that
    /// instance every time.
    /// </summary>
    private static readonly Lazy<TimeLineMarkerConverter> LazyInstance = new();

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      return LazyInstance.Value;
    }

    /// <summary>
    /// A non-double value yields a zero margin, and without a Thickness parameter only the shift is
    /// applied. With a parameter, its Left is added and its other sides are kept: width 10 and
    /// parameter (2,1,0,0) give (-3,1,0,0).
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      double width;
      if (value is double actualValue)
      {
        width = actualValue;
      }
      else
      {
        return new Thickness(0);
      }

      Thickness marginFromParameter;
      if (parameter is Thickness margin)
      {
        marginFromParameter = margin;
      }
      else
      {
        return new Thickness(-width / 2, 0, 0, 0);
      }

      return new Thickness(-(width / 2) + marginFromParameter.Left, marginFromParameter.Top, marginFromParameter.Right, marginFromParameter.Bottom);
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
