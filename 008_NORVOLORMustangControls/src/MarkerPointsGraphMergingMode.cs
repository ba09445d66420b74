/*
 * Merging mode for marker point graphs: none, by hue or by size.
 */
namespace NORVOLOR.Mustang.Controls
{
  public enum MarkerPointsGraphMergingMode
  {
    None,
    Hue,
    Size,
  }
}
