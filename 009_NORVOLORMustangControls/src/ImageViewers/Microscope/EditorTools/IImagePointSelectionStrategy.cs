/*
 * Handles a mouse-up at a chosen point, given the image's data source.
 */
using System.Windows;
using NORVOLOR.Mustang.Data.Image;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools
{
    public interface IImagePointSelectionStrategy
    {
        void OnMouseUp(Point selectedPoint, IImageDataSource imageSource);
    }
}
