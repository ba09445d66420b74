/*
 * A ListBox that looks up its default style under its own type key.
 */
namespace NORVOLOR.Mustang.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    public class CheckedListBox : ListBox
    {
        static CheckedListBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CheckedListBox), new FrameworkPropertyMetadata(typeof(CheckedListBox)));
        }
    }
}
