/*
 * Fills a combo box with elements built from atomic numbers, shows them by Name and exposes the
 * selected AtomicNumber as SelectedValue. Setting InclusionList replaces the items with only the
 * given numbers, while setting ExclusionList starts again from the full default list and removes
 * the given numbers, so the two lists do not combine. After either change the previous selection
 * is looked up again by atomic number. Automation IDs taken from each element's Name are applied
 * when the control loads and whenever item containers finish generating.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using NORVOLOR.Mustang.SpectrumAnalysis.Utilities;

namespace NORVOLOR.Mustang.Controls
{
    public class PeriodicTableElementListComboBox : ComboBox
    {
        /// <summary>
        /// Each default is a single empty Collection&lt;int&gt; held by the metadata, and the
        /// callbacks run only when a new collection is assigned, not when an existing one is
        /// modified.
        /// </summary>
        public static readonly DependencyProperty InclusionListProperty = DependencyProperty.Register("InclusionList", typeof(ICollection<int>), typeof(PeriodicTableElementListComboBox), new PropertyMetadata(new Collection<int>(), OnInclusionListChanged));
        public static readonly DependencyProperty ExclusionListProperty = DependencyProperty.Register("ExclusionList", typeof(ICollection<int>), typeof(PeriodicTableElementListComboBox), new PropertyMetadata(new Collection<int>(), OnExclusionListChanged));

        public ICollection<int> InclusionList
        {
            get { return (ICollection<int>)GetValue(InclusionListProperty); }
            set { SetValue(InclusionListProperty, value); }
        }

        public static new void OnInclusionListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var includeAtomicNumbers = e.NewValue as ICollection<int>;
            PeriodicTableElementListComboBox instance = d as PeriodicTableElementListComboBox;
            // The selection is captured before ItemsSource is replaced, because swapping the
            // source can drop the current selection.
            ElementDetails copySelectedItem = instance.SelectedItem as ElementDetails;
            if (includeAtomicNumbers != null)
            {
                if (instance != null)
                {
                    IList<ElementDetails> elements = new List<ElementDetails>();
                    // Each number becomes one new item, so a repeated number gives a repeated
                    // entry in the list.
                    foreach (int elem in includeAtomicNumbers)
                    {
                        elements.Add(new ElementDetails(elem));
                    }

                    instance.ItemsSource = elements.OrderBy(element => element.Name);
                    RestoreSelectedItem(copySelectedItem, instance);
                }
            }
        }

        public ICollection<int> ExclusionList
        {
            get { return (ICollection<int>)GetValue(ExclusionListProperty); }
            set { SetValue(ExclusionListProperty, value); }
        }

        public static new void OnExclusionListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var excludeAtomicNumbers = e.NewValue as ICollection<int>;
            PeriodicTableElementListComboBox instance = d as PeriodicTableElementListComboBox;

            ElementDetails copySelectedItem = instance.SelectedItem as ElementDetails;
            if (excludeAtomicNumbers != null)
            {
                if (instance != null)
                {
                    // Works on a copy of the full default list, so defaultElements stays intact
                    // for later exclusion changes.
                    IList<ElementDetails> elements = new List<ElementDetails>(instance.defaultElements);

                    foreach (int item in excludeAtomicNumbers)
                    {
                        // Numbers with no matching element are ignored, and only the first
                        // matching entry is removed.
                        ElementDetails element = elements.FirstOrDefault(elem => elem.AtomicNumber == item);
                        if (element != default(ElementDetails))
                        {
                            elements.Remove(element);
                        }
                    }

                    instance.ItemsSource = new List<ElementDetails>(elements);
                    RestoreSelectedItem(copySelectedItem, instance);
                }
            }
        }

        public PeriodicTableElementListComboBox() : base()
        {
            // defaultElements is filled here so the exclusion callback always has a base list to
            // copy.
            defaultElements = CreateListOfDefaultElements();
            ItemsSource = defaultElements;
            DisplayMemberPath = "Name";
            SelectedValuePath = "AtomicNumber";
            ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;
            Loaded += PeriodicTableElementListComboBox_Loaded;
        }

        /// <summary>
        /// ContainerFromItem returns null for items whose containers are not generated yet, so
        /// those are skipped here and handled on a later StatusChanged. The cast assumes every item
        /// in ItemsSource is an ElementDetails.
        /// </summary>
        private void SetupAutomationIDs()
        {
            foreach (var item in ItemsSource)
            {
                DependencyObject container = ItemContainerGenerator.ContainerFromItem(item);
                if (container != null)
                {
                    AutomationProperties.SetAutomationId(container, ((ElementDetails)item).Name);
                }
            }
        }

        private void PeriodicTableElementListComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            SetupAutomationIDs();
        }

        private void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            if (ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                SetupAutomationIDs();
            }
        }

        /// <summary>
        /// Restores the selection through SelectedValue, which matches by AtomicNumber, because the
        /// rebuilt list holds new ElementDetails objects and not the old reference.
        /// </summary>
        private static void RestoreSelectedItem(ElementDetails copySelectedItem, PeriodicTableElementListComboBox cb)
        {
            if (copySelectedItem != default(ElementDetails))
            {
                cb.SelectedValue = copySelectedItem.AtomicNumber;
            }
        }

        private IList<ElementDetails> defaultElements;

        /// <summary>
        /// Creates one item for each atomic number from the minimum to the maximum, inclusive, and
        /// sorts them by Name. For example, bounds of 1 and 3 would give three items.
        /// </summary>
        private static IList<ElementDetails> CreateListOfDefaultElements()
        {
            IList<ElementDetails> elements = new List<ElementDetails>();
            int minElemAtomicNums = ElementProperties.MinAtomicNumber();
            int maxElemAtomicNums = ElementProperties.MaxAtomicNumber();
            for (int i = minElemAtomicNums; i <= maxElemAtomicNums; i++)
            {
                elements.Add(new ElementDetails(i));
            }

            return elements.OrderBy(element => element.Name).ToList();
        }
    }
}
