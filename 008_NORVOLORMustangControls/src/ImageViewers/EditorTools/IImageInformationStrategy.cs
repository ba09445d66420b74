/*
 * Per-image-type rules for the info tool: the text for a pixel, whether a point lies inside the
 * image, and which image data it handles.
 */
using System.Windows;
using NORVOLOR.Mustang.Data.Image;

namespace NORVOLOR.Mustang.Controls.ImageViewers.EditorTools
{
  public interface IImageInformationStrategy
  {
    string GetPixelInformation(int positionX, int positionY, IImageData imageData);

    bool IsPointWithinImageRegion(Point point, ImageViewer imageViewer);

    bool IsValidImageType(IImageData imageData);
  }
}
