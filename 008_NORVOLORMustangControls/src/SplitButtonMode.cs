/*
 * Whether a split button acts as a split button or as a dropdown.
 */
namespace NORVOLOR.Mustang.Controls
{
  public enum SplitButtonMode
  {
    Split,
    Dropdown
  }
}
