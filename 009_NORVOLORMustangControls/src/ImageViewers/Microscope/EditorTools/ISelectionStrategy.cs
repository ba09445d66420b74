/*
 * Image-viewer selection strategy contract: bound to a SelectionEditorTool, it subscribes to and
 * unsubscribes from viewer events, reacts to region changes and completion, and builds a cursor
 * from an overlay bitmap.
 */
using System;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using NORVOLOR.Mustang.Data.Regions;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools
{
    public interface ISelectionStrategy
    {
        bool IsSelectionEnabled { get; }

        event EventHandler IsSelectionEnabledChanged;

        void SetSelectionTool(SelectionEditorTool tool);

        void SubscribeToViewerEvents(MicroscopeImageViewerBase viewer);

        void UnsubscribeFromViewerEvents(MicroscopeImageViewerBase viewer);

        void OnSelectedRegionChanged(RegionBase oldValue, RegionBase newValue);

        void OnSelectionComplete();

        Cursor GetCursor(BitmapImage modeOverlayBitmap);
    }
}
