/*
 * When a link label is underlined: system default, always, on hover, or never.
 */
namespace NORVOLOR.Mustang.Controls
{
  public enum LinkLabelBehaviour
  {
    SystemDefault,
    AlwaysUnderline,
    HoverUnderline,
    NeverUnderline,
  }
}
