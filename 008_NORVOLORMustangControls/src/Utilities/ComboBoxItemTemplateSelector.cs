using System.Windows;
using System.Windows.Controls;
using NORVOLOR.Mustang.Utilities;

namespace NORVOLOR.Mustang.Controls.Utilities
{
    /// <summary>
    /// Selects a DataTemplate based upon whether or not the given item is shown in the drop down or within the combo box.
    /// </summary>
    public class ComboBoxItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate SelectedTemplate
        {
            get;
            set;
        }

        public DataTemplate DropDownTemplate
        {
            get;
            set;
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Items in the drop-down sit inside a ComboBoxItem; the selected item shown in the
            // closed box has none.
            var lvi = DependencyObjectExtensions.FindParent<ComboBoxItem>(container);
            var dt = lvi == null ? this.SelectedTemplate : this.DropDownTemplate;

            return dt;
        }
    }
}
