using System.Windows;
using System.Windows.Controls;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// A <see cref="ListBoxItem"/> which allows to enable/disable selection of the item.
    /// </summary>
    public class SelectableListBoxItem : ListBoxItem
    {
        /// <summary>
        /// Dependency property registration.
        /// </summary>
        public static readonly DependencyProperty IsSelectableProperty = DependencyProperty.Register("IsSelectable", typeof(bool), typeof(SelectableListBoxItem),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) =>
            {
                ((SelectableListBoxItem)d).InvalidateProperty(IsSelectedProperty);
            }));

        /// <summary>
        /// Static constructor.
        /// </summary>
        static SelectableListBoxItem()
        {
            // IsSelected is coerced to false while IsSelectable is false, so the item cannot be
            // selected and a selected item reads as unselected. The base value is kept, so turning
            // selection back on restores it once the IsSelectable callback invalidates IsSelected
            // and coercion runs again.
            IsSelectedProperty.OverrideMetadata(typeof(SelectableListBoxItem), new FrameworkPropertyMetadata(false,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal,
                null, (d, baseValue) => ((SelectableListBoxItem)d).IsSelectable ? baseValue : false));
        }

        /// <summary>
        /// Gets or sets is item selectable.
        /// </summary>
        public bool IsSelectable
        {
            // The value defaults to true, so items are selectable unless turned off.
            get { return (bool)GetValue(IsSelectableProperty); }
            set { SetValue(IsSelectableProperty, value); }
        }
    }
}
