/*
 * Selection strategy contract adding an optional beam position, drag start and end notifications,
 * and a drag-in-progress flag.
 */
using System.Windows;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools
{
    public interface IBeamPositionSelectionStrategy : ISelectionStrategy
    {
        Point? BeamPosition { get; }

        void OnDragStarted();

        void OnDragComplete();

        bool IsDragging { get; }

        bool HasBeamPositionController { get; }
    }
}
