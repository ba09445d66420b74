/*
 * Event data for a clicked area and whether the click asked for multi-selection. Both values are
 * set once by the constructor and are read-only afterwards.
 */
using System;

using NORVOLOR.Mustang.Automation.AreasAndLayouts;



namespace NORVOLOR.Mustang.Controls.Automation.EditTools
{
    public class AreaSelectedEventArgs : EventArgs
    {
        public AreaSelectedEventArgs(AreaBase area, bool isMultiSelect)
        {
            Area = area;
            IsMultiSelect = isMultiSelect;
        }

        public AreaBase Area
        {
            get;
            private set;
        }

        public bool IsMultiSelect
        {
            get;
            private set;
        }
    }
}
