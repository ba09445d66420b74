/*
 * How annotations are shown: none, selected only, all, or highlighted.
 */
namespace NORVOLOR.Mustang.Controls.ImageViewers
{
  public enum AnnotationDisplayMode
  {
    ShowNone,
    ShowSelected,
    ShowAll,
    Highlight,
  }
}
