/*
 * Keeps one ContentPresenter per visited tab in the PART_ItemsHolder panel. Each presenter is
 * created on a tab's first selection and tagged with its item. On every change, the presenter
 * whose tag equals the selected item is shown and the others are collapsed. Removing an item drops
 * its presenter, and a Reset drops them all. Nothing happens until the template supplies the
 * panel, and OnApplyTemplate then builds the presenter for the item already selected.
 */
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// A tab control that keeps the content of every tab alive in PART_ItemsHolder and only
    /// hides the tabs not selected, so switching tabs does not rebuild their content.
    /// </summary>
    [TemplatePart(Name = "PART_ItemsHolder", Type = typeof(Panel))]
    public class PopulatedTabControl : TabControl
    {
        static PopulatedTabControl()
        {
            // Points the default style lookup at this type, so the theme style that supplies
            // PART_ItemsHolder applies.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PopulatedTabControl), new FrameworkPropertyMetadata(typeof(PopulatedTabControl)));
        }

        /// <summary>Gets the panel that holds the content of the tabs.</summary>
        public Panel PartItemsHolder { get; private set; }

        /// <inheritdoc />
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            PartItemsHolder = GetTemplateChild("PART_ItemsHolder") as Panel;
            // An item may already be selected before the template arrives, so its presenter is
            // built here.
            UpdateSelectedItem();
        }

        /// <inheritdoc />
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (PartItemsHolder == null)
            {
                return;
            }
            // Reset removes every presenter. The selected tab's presenter is rebuilt by
            // UpdateSelectedItem below.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                PartItemsHolder.Children.Clear();
            }
            else if (e.OldItems != null)
            {
                foreach (var item in e.OldItems)
                {
                    var presenter = FindPresenter(item);
                    if (presenter != null)
                    {
                        PartItemsHolder.Children.Remove(presenter);
                    }
                }
            }
            UpdateSelectedItem();
        }

        /// <inheritdoc />
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            UpdateSelectedItem();
        }

        /// <inheritdoc />
        protected override AutomationPeer OnCreateAutomationPeer() => new PopulatedTabControlAutomationPeer(this);

        private void UpdateSelectedItem()
        {
            if (PartItemsHolder == null || SelectedItem == null)
            {
                return;
            }
            if (FindPresenter(SelectedItem) == null)
            {
                // The item may be a TabItem itself or a data item with a generated container. If
                // there is no container yet, the data item itself becomes the content and uses
                // SelectedContentTemplate.
                var tabItem = SelectedItem as TabItem ?? ItemContainerGenerator.ContainerFromItem(SelectedItem) as TabItem;
                var presenter = new ContentPresenter
                {
                    Content = tabItem != null ? tabItem.Content : SelectedItem,
                    ContentTemplate = tabItem != null ? tabItem.ContentTemplate : SelectedContentTemplate,
                    ContentTemplateSelector = SelectedContentTemplateSelector,
                    Tag = SelectedItem
                };
                PartItemsHolder.Children.Add(presenter);
            }
            foreach (var presenter in PartItemsHolder.Children.OfType<ContentPresenter>())
            {
                // Tags are compared by reference, so only the selected item's presenter stays
                // visible.
                presenter.Visibility = presenter.Tag == SelectedItem ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Returns null while there is no panel or when no presenter carries this item as its tag.
        /// </summary>
        private ContentPresenter FindPresenter(object item) =>
            PartItemsHolder?.Children.OfType<ContentPresenter>().FirstOrDefault(p => p.Tag == item);
    }
}
