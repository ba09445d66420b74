/*
 * Reads named colors from the application's resources. A resource that is missing or is not a
 * Color yields default(Color) instead of throwing.
 */
using System.Windows;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls
{
  public static class WdsColorHelper
  {
    public static Color GetWdsScanColor()
    {
      var colorObj = Application.Current.TryFindResource("WdsScanColor");
      // TryFindResource returns null for a missing key, and the is-check then fails, so the result
      // falls back to default(Color).
      return colorObj is Color ? (Color) colorObj : default(Color);
    }

    public static Color GetWdsTheoreticalScanColor()
    {
      var colorObj = Application.Current.TryFindResource("WdsTheoreticalScanColor");
      return colorObj is Color ? (Color)colorObj : default(Color);
    }

    public static Color GetWdsRegionColor()
    {
      var colorObj = Application.Current.TryFindResource("WdsRegionColor");
      return colorObj is Color ? (Color) colorObj : default(Color);
    }
  }
}
