/*
 * Lets a host expose a graph whose scales can be reset.
 */
namespace NORVOLOR.Mustang.Controls
{
  public interface IGraph
  {
    void ResetScales();
  }

  public interface IGraphHost
  {
    IGraph Graph { get; }
  }
}
