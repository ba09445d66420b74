/*
 * Dimension of a unit: linear or two-dimensional.
 */
namespace NORVOLOR.Mustang.Controls.Utilities
{
  public enum UnitDimension
  {
    Linear,
    TwoDimension,
  }
}
