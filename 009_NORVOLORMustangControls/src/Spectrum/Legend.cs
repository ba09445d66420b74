/*
 * Lookless legend control whose read-only Items property holds the LegendItem entries to show. The
 * static constructor registers the property key and points the default style at this type. Each
 * instance constructor then gives that legend its own ObservableCollection, so item changes raise
 * collection notifications.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace NORVOLOR.Mustang.Controls.Spectrum
{
    public class Legend : Control, ISpectrumLegend
    {
        /// <summary>
        /// The write key stays private, so outside code can edit the list's contents but cannot
        /// replace the list itself.
        /// </summary>
        private static readonly DependencyPropertyKey ItemsPropertyKey;

        public static readonly DependencyProperty ItemsProperty;

        public IList<LegendItem> Items
        {
            get
            { 
                return (IList<LegendItem>)GetValue(ItemsProperty);
            }
        }

        /// <summary>
        /// The only way to replace the list, and open only to this class and derived classes.
        /// </summary>
        protected void SetItems(IList<LegendItem> value)
        {
            SetValue(ItemsPropertyKey, value);
        }

        static Legend()
        {
            ItemsPropertyKey = DependencyProperty.RegisterReadOnly(
                "Items", typeof(IList<LegendItem>), typeof(Legend), new FrameworkPropertyMetadata(null));

            ItemsProperty = ItemsPropertyKey.DependencyProperty;

            DefaultStyleKeyProperty.OverrideMetadata(typeof(Legend), new FrameworkPropertyMetadata(typeof(Legend)));
        }

        public Legend()
        {
            // The registered default is null, so without this each legend would start with no list
            // to add to.
            ObservableCollection<LegendItem> items = new ObservableCollection<LegendItem>();
            SetItems(items);
        }

    }
}
