/*
 * Registers an information strategy for each image data type and looks strategies up by Type.
 */
using NORVOLOR.Mustang.Data.Image;

namespace NORVOLOR.Mustang.Controls.ImageViewers.EditorTools
{
  public interface IInfoToolService
  {
    void RegisterStrategyMapping<T>(IImageInformationStrategy strategy)
        where T : IImageData;

    IImageInformationStrategy GetInformationStrategy(System.Type type);
  }
}
