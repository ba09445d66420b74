using System.Collections.ObjectModel;
using System.Windows.Media;
using NORVOLOR.Mustang.Common;

namespace NORVOLOR.Mustang.Controls.ColorKey
{
    /// <summary>
    /// A collection of colors
    /// </summary>
    public class ColorList : ObservableCollection<ColorListItem>
    {
    }

    /// <summary>
    /// A color and text name
    /// </summary>
    public class ColorListItem : NotificationBase
    {
        private Color color;

        /// <summary>
        /// Color of the item
        /// </summary>
        public Color Color
        {
            get
            {
                return color;
            }
            set
            {
                // An equal colour returns early, so no-op assignments raise no PropertyChanged.
                if (color == value)
                {
                    return;
                }

                color = value;
                // This name must match the property exactly, or bound views miss the change.
                RaisePropertyChanged("Color");
            }
        }

        private string text;

        /// <summary>
        /// Text name of the item
        /// </summary>
        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                // Equal contents, including null over null, return early without an event.
                if (text == value)
                {
                    return;
                }

                text = value;
                RaisePropertyChanged("Text");
            }
        }
    }
}
