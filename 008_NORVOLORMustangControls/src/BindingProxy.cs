/*
 * Holds two arbitrary values, DataContext and UIContext, as dependency properties that default to
 * null, on a Freezable so that XAML bindings can set them where no visual tree is available.
 */
using System.Windows;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// Allows the creation of a binding in case where an element is not in the visual tree
    /// </summary>
    public class BindingProxy : Freezable
    {
        /// <summary>
        /// Freezable cloning calls this to create the blank copy, so it must return a BindingProxy.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }

        public object DataContext
        {
            get { return GetValue(DataContextProperty); }
            set { SetValue(DataContextProperty, value); }
        }

        public static readonly DependencyProperty DataContextProperty =
            DependencyProperty.Register("DataContext", typeof(object), typeof(BindingProxy), new UIPropertyMetadata(null));

        public object UIContext
        {
            get { return GetValue(UIContextProperty); }
            set { SetValue(UIContextProperty, value); }
        }

        public static readonly DependencyProperty UIContextProperty =
            DependencyProperty.Register("UIContext", typeof(object), typeof(BindingProxy), new PropertyMetadata(null));
    }
}
