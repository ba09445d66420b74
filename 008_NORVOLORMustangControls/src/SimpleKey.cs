/*
 * A WPF user control that exposes two dependency properties, a read-only observable collection of
 * KeyDetails items and a title string, which callers can set directly or supply through data
 * binding; the constructor loads the control's XAML content.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// Interaction logic for SimpleKey.xaml
    /// </summary>
    public partial class SimpleKey : UserControl
    {
        public SimpleKey()
        {
            // Loads the control's XAML-defined content; without this call the control shows
            // nothing.
            InitializeComponent();
        }
        public ReadOnlyObservableCollection<KeyDetails> KeyItems
        {
            get
            {
                // The register call gives no default value, so this returns null until a value is
                // set or bound.
                return (ReadOnlyObservableCollection<KeyDetails>)GetValue(KeyItemsProperty);
            }
            set { SetValue(KeyItemsProperty, value); }
        }
        /// <summary>
        /// Registered without metadata, so no change callback runs when the collection is replaced.
        /// </summary>
        public static readonly DependencyProperty KeyItemsProperty = DependencyProperty.Register("KeyItems", typeof(ReadOnlyObservableCollection<KeyDetails>), typeof(SimpleKey));


        public string KeyTitle
        {
            get
            {
                return (string)GetValue(KeyTitleProperty);
            }
            set { SetValue(KeyTitleProperty, value); }
        }
        public static readonly DependencyProperty KeyTitleProperty = DependencyProperty.Register("KeyTitle", typeof(string), typeof(SimpleKey));

    }
}
