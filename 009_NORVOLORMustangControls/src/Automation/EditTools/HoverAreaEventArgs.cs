/*
 * Routed event data that carries the area under the pointer. The area is set once by the
 * constructor and is read-only afterwards.
 */
using System.Windows;

using NORVOLOR.Mustang.Automation.AreasAndLayouts;


namespace NORVOLOR.Mustang.Controls.Automation.EditTools
{
    public class HoverAreaEventArgs : RoutedEventArgs
    {
        public HoverAreaEventArgs(RoutedEvent ev, AreaBase area)
            : base(ev)
        {
            Area = area;
        }

        public AreaBase Area
        {
            get;
            private set;
        }
    }
}
