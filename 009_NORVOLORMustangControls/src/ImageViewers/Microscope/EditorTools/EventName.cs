/*
 * Names update events for positions, clearing, and cancelling one or all drags.
 */
namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools
{
    public enum EventName
    {
        UpdatePositions,
        UpdateClear,
        UpdateCancelDrag,
        UpdateCancelDragAll
    }
}
