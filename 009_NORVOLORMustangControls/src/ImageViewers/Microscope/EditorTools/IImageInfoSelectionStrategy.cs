/*
 * Selection strategy contract that accepts pixel positions and a drag-start notification.
 */
using System.Windows;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools
{
    public interface IImageInfoSelectionStrategy:ISelectionStrategy
    {
        void SetPixelPosition(Point pixelPosition);
        void OnDragStarted();
    }
}
