/*
 * Renders content to a bitmap, with or without its background.
 */
using System.Windows.Media.Imaging;

namespace NORVOLOR.Mustang.Controls
{
  public interface IRenderable
  {
    BitmapSource RenderBitmapSource(bool withBackground);
  }
}
