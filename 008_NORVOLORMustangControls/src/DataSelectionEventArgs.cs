/*
 * Event data for a selection described in screen coordinates: a horizontal and a vertical
 * DynamicDataDisplay range plus two mode flags. Everything is fixed at construction.
 */
using System;
using Microsoft.Research.DynamicDataDisplay.Charts;

namespace NORVOLOR.Mustang.Controls
{
    internal class DataSelectionEventArgs : EventArgs
    {
        public DataSelectionEventArgs(Range<double> screenXSelectionRange, Range<double> screenYSelectionRange, bool isMultiSelecting, bool isDeselecting)
        {
            ScreenXSelectionRange = screenXSelectionRange;
            ScreenYSelectionRange = screenYSelectionRange;
            IsMultiSelecting = isMultiSelecting;
            IsDeselecting = isDeselecting;
        }

        public Range<double> ScreenXSelectionRange { get; private set; }

        public Range<double> ScreenYSelectionRange { get; private set; }
        
        /// <summary>
        /// The two flags are stored independently, so a handler may receive both set at once.
        /// </summary>
        public bool IsMultiSelecting { get; private set; }

        public bool IsDeselecting { get; private set; }
    }
}
