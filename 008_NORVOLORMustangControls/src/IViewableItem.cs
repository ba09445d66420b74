/*
 * An item that exposes a read-only visibility flag.
 */
namespace NORVOLOR.Mustang.Controls
{
  public interface IViewableItem
  {
    bool IsVisible { get; }
  }
}
