/*
 * Keeps the auto-ID element lists in OIHelper.AutoIdSettings in step with the periodic table
 * control on this window. The constructor first loads the known, excluded and disabled elements
 * into the control, then subscribes to its included and excluded collections, so any collection
 * changes raised during that initial load are not written back to the settings. After that, each
 * atomic number added to or removed from either collection is stored as a true or false flag
 * through SetKnownElement or SetExcludedElement.
 */
using System.Collections.Specialized;
using System.Linq;

namespace NORVOLOR.Extender.WPF.Testharness
{
    /// <summary>
    /// Interaction logic for AutoIDSettings.xaml
    /// </summary>
    public partial class AutoIdSettings
    {
        public AutoIdSettings()
        {
            InitializeComponent();
            periodicTableAutoID.IncludeElements(OIHelper.AutoIdSettings.KnownElements.ToArray());
            periodicTableAutoID.ExcludeElements(OIHelper.AutoIdSettings.ExcludedElements.ToArray());
            periodicTableAutoID.EnableElements(false, OIHelper.AutoIdSettings.DisabledElements.ToArray());
            periodicTableAutoID.ExcludedElements.CollectionChanged += PeriodicTableExcludedElements_CollectionChanged;
            periodicTableAutoID.IncludedElements.CollectionChanged += PeriodicTableIncludedElements_CollectionChanged;
        }

        private void PeriodicTableIncludedElements_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove are mirrored; Replace, Move and Reset return without touching
            // the settings, so a Reset such as a Clear leaves the stored flags as they were.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Items are read as atomic numbers, and Cast<int> throws if the collection
                    // raises anything else.
                    foreach (var newItem in e.NewItems.Cast<int>())
                    {
                        OIHelper.AutoIdSettings.SetKnownElement(newItem, true);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (var oldItem in e.OldItems.Cast<int>())
                    {
                        OIHelper.AutoIdSettings.SetKnownElement(oldItem, false);
                    }
                    break;

                default:
                    return;
            }
            
        }

        /// <summary>
        /// Mirrors the included-elements handler but drives the excluded flags, ignoring the same
        /// actions.
        /// </summary>
        private void PeriodicTableExcludedElements_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var newItem in e.NewItems.Cast<int>())
                    {
                        OIHelper.AutoIdSettings.SetExcludedElement(newItem, true);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (var oldItem in e.OldItems.Cast<int>())
                    {
                        OIHelper.AutoIdSettings.SetExcludedElement(oldItem, false);
                    }
                    break;

                default:
                    return;
            }
        }
    }
}
