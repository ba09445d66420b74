/*
 * Swipe-tool selection strategy contract: bound to a SwipeSelectionTool, it hooks viewer events,
 * reacts to selection changes and completion, and offers a Cursor with a CursorChanged event.
 */
using System;
using System.Windows.Input;

namespace NORVOLOR.Mustang.Controls.Spectrum.InteractionTools
{
    public interface ISelectionStrategy
    {
        event EventHandler CursorChanged;

        Cursor Cursor { get; }

        void SetSelectionTool(SwipeSelectionTool tool);
        void SubscribeToViewerEvents(ISpectrumViewer viewer);
        void UnsubscribeFromViewerEvents();
        void OnSelectedRegionChanged(SpectrumSelection oldValue, SpectrumSelection newValue);
        void OnSelectionComplete();
    }
}
