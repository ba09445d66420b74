/*
 * Shows a tree of MultiSelectComboBoxItem objects as a combo box with checkable entries. It keeps
 * a summary text and the list of selected items in step with the items' Selected flags.
 * UpdateSelection is reached from four routes: loading, changes to the Items collection, changes
 * to IncludeChildren or a text property, and a Reactive Extensions subscription that merges the
 * Selected notifications of every item in the tree. UpdateSelection writes the summary into Tag
 * and, unless only text changed, replaces SelectedItems and raises the bubbling
 * SelectedItemsChanged event. The subscription exists only while the control is loaded, and it is
 * rebuilt whenever the item collection changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using NORVOLOR.Mustang.Controls.Properties;
using NORVOLOR.Mustang.ReactiveExtensions;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// Provides a combobox control that displays a collection of items in a tree, with support for one or more selected items.
    /// </summary>
    public class MultiSelectComboBox : TreeView
    {
        /// <summary>
        /// Disposable for the current subscription to item Selected changes; it is null before
        /// loading, after unloading, and while there are no items.
        /// </summary>
        private IDisposable itemSubscriptions;

        public static readonly RoutedEvent SelectedItemsChangedEvent;

        /// <summary>
        /// Read-only key, so only this control sets SelectedItems, through the private setter. The
        /// default is an empty sequence, and the property is marked as not data-bindable.
        /// </summary>
        public static readonly DependencyPropertyKey SelectedItemsProperty;

        /// <summary>
        /// Changing IncludeChildren recomputes the selection and raises SelectedItemsChanged.
        /// </summary>
        public static readonly DependencyProperty IncludeChildrenProperty;

        /// <summary>
        /// Changing AllText, NoneText or Separator rebuilds only the summary text; the selection
        /// and the event are left alone.
        /// </summary>
        public static readonly DependencyProperty AllTextProperty;

        public static readonly DependencyProperty NoneTextProperty;

        public static readonly DependencyProperty SeparatorProperty;

        static MultiSelectComboBox()
        {
            SelectedItemsChangedEvent = EventManager.RegisterRoutedEvent("SelectedItemsChanged", RoutingStrategy.Bubble,
                                                                         typeof(RoutedEventHandler),
                                                                         typeof(MultiSelectComboBox));

            SelectedItemsProperty = DependencyProperty.RegisterReadOnly("SelectedItems", typeof(IEnumerable<MultiSelectComboBoxItem>),
                                                                        typeof(MultiSelectComboBox),
                                                                        new FrameworkPropertyMetadata(Enumerable
                                                                                                          .Empty<
                                                                                                              MultiSelectComboBoxItem>(),
                                                                                                      FrameworkPropertyMetadataOptions
                                                                                                          .NotDataBindable));

            IncludeChildrenProperty = DependencyProperty.Register("IncludeChildren", typeof(bool), typeof(MultiSelectComboBox),
                                                                  new PropertyMetadata(true, OnSelectionPropertyChanged));

            AllTextProperty = DependencyProperty.Register("AllText", typeof(string), typeof(MultiSelectComboBox),
                                                          new PropertyMetadata(NORVOLOR.Mustang.Controls.Properties.Resources.MultiSelectComboBoxLabelAll,
                                                                               OnTextPropertyChanged));

            NoneTextProperty = DependencyProperty.Register("NoneText", typeof(string), typeof(MultiSelectComboBox),
                                                            new PropertyMetadata(NORVOLOR.Mustang.Controls.Properties.Resources.MultiSelectComboBoxLabelNone,
                                                                                 OnTextPropertyChanged));

            SeparatorProperty = DependencyProperty.Register("Separator", typeof(string), typeof(MultiSelectComboBox),
                                                             new PropertyMetadata(NORVOLOR.Mustang.Controls.Properties.Resources.MultiSelectComboBoxLabelSeparator,
                                                                                  OnTextPropertyChanged));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(MultiSelectComboBox),
                                                     new FrameworkPropertyMetadata(typeof(MultiSelectComboBox)));
        }

        /// <summary>
        /// The item subscription follows Loaded and Unloaded, so a control that leaves the visual
        /// tree drops its handlers on the items.
        /// </summary>
        public MultiSelectComboBox()
        {
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        /// <summary>
        /// Raised when the selected items change.
        /// </summary>
        public event RoutedEventHandler SelectedItemsChanged
        {
            add => this.AddHandler(SelectedItemsChangedEvent, value);
            remove => this.RemoveHandler(SelectedItemsChangedEvent, value);
        }

        /// <summary>
        /// Gets the selected items.
        /// </summary>
        public IEnumerable<MultiSelectComboBoxItem> SelectedItems
        {
            get => (IEnumerable<MultiSelectComboBoxItem>)this.GetValue(SelectedItemsProperty.DependencyProperty);
            private set => this.SetValue(SelectedItemsProperty, value);
        }

        /// <summary>
        /// Gets or sets a value that determines whether children of an item are included in the selection.
        /// </summary>
        public bool IncludeChildren
        {
            get => (bool)this.GetValue(IncludeChildrenProperty);
            set => this.SetValue(IncludeChildrenProperty, value);
        }

        /// <summary>
        /// Gets or sets a value that determines the value that is displayed, when all items are checked.
        /// </summary>
        public string AllText
        {
            get => (string)this.GetValue(AllTextProperty);
            set => this.SetValue(AllTextProperty, value);
        }

        /// <summary>
        /// Gets or sets a value that determines the value that is displayed, when no items are checked.
        /// </summary>
        public string NoneText
        {
            get => (string)this.GetValue(NoneTextProperty);
            set => this.SetValue(NoneTextProperty, value);
        }

        /// <summary>
        /// Gets or sets a value that determines the value that is display between items when >1 item is checked
        /// </summary>
        public string Separator
        {
            get => (string)this.GetValue(SeparatorProperty);
            set => this.SetValue(SeparatorProperty, value);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.SubscribeToItemPropertyChanges();
            this.UpdateSelection();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            this.UnsubscribeFromItemPropertyChanges();
        }

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only additions are checked: any added object that is not a MultiSelectComboBoxItem
            // throws InvalidOperationException before the subscription is rebuilt.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                foreach (var item in e.NewItems)
                {
                    if (!(item is MultiSelectComboBoxItem))
                    {
                        throw new InvalidOperationException("Only items of type MultiSelectComboBoxItem can be be added.");
                    }
                }
            }

            // Every collection change, including removes and resets, rebuilds the subscription
            // over the current tree and recomputes the selection.
            this.SubscribeToItemPropertyChanges();
            this.UpdateSelection();
        }

        private static void OnSelectionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MultiSelectComboBox)d).UpdateSelection();
        }

        private static void OnTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MultiSelectComboBox)d).UpdateSelection(true);
        }

        /// <summary>
        /// This tracks selection changes in the combobox items.
        /// Wait 50ms because Selections can trigger multiple events
        /// </summary>
        private void SubscribeToItemPropertyChanges()
        {
            this.UnsubscribeFromItemPropertyChanges();

            // Before the control is loaded, the old subscription is still dropped but no new one
            // is made; OnLoaded subscribes later.
            if (!this.IsLoaded)
            {
                return;
            }

            var items = this.Items.OfType<MultiSelectComboBoxItem>().ToList();

            if (items.Count == 0)
            {
                return;
            }

            // Every item at every depth is watched. Their notifications are merged, filtered to
            // Selected, passed through Choke with a 50 ms span, and moved to the control's
            // dispatcher, so UpdateSelection runs on the UI thread even when an item changes on
            // another thread.
            this.itemSubscriptions =
                GetAllItems(items)
                     .Select(ObservableExt.FromPropertyChanged)
                     .Merge()
                     .WherePropertyIs(nameof(MultiSelectComboBoxItem.Selected))
                     .Choke(TimeSpan.FromMilliseconds(50))
                     .ObserveOn(this.Dispatcher)
                     .Subscribe(_ => this.UpdateSelection());
        }

        /// <summary>
        /// Calling this again when nothing is subscribed does nothing.
        /// </summary>
        private void UnsubscribeFromItemPropertyChanges()
        {
            if (this.itemSubscriptions != null)
            {
                this.itemSubscriptions.Dispose();
                this.itemSubscriptions = null;
            }
        }

        /// <summary>
        /// Flattens the tree depth first, with each parent before its children.
        /// </summary>
        private static List<MultiSelectComboBoxItem> GetAllItems(IEnumerable<MultiSelectComboBoxItem> items)
        {
            var result = new List<MultiSelectComboBoxItem>();

            foreach (var item in items)
            {
                result.Add(item);

                if (item.Children != null)
                {
                    foreach (var childItem in GetAllItems(item.Children))
                    {
                        result.Add(childItem);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Collects selected items depth first. A selected item's children are searched only when
        /// includeChildren is true, so with false each selected item stands for its whole branch.
        /// For a selected parent P with selected children A and B, true gives P, A, B and false
        /// gives P alone. An unselected parent is always searched, so its selected children are
        /// still found.
        /// </summary>
        private static List<MultiSelectComboBoxItem> GetSelectedItems(IEnumerable<MultiSelectComboBoxItem> items,
            bool includeChildren)
        {
            var result = new List<MultiSelectComboBoxItem>();

            foreach (var item in items)
            {
                if (item.Selected)
                {
                    result.Add(item);
                }

                if (includeChildren || !item.Selected)
                {
                    if (item.Children != null)
                    {
                        foreach (var childItem in GetSelectedItems(item.Children, includeChildren))
                        {
                            result.Add(childItem);
                        }
                    }
                }
            }

            return result;
        }

        private void UpdateSelection(bool textOnly = false)
        {
            var rootItems = this.Items.OfType<MultiSelectComboBoxItem>().ToList();

            // selectedRootItems holds the topmost selected item of each branch, which need not be
            // a top-level item. It drives the summary text, while selectedItems is what
            // SelectedItems exposes.
            var selectedItems = GetSelectedItems(rootItems, IncludeChildren);
            var selectedRootItems = IncludeChildren ? GetSelectedItems(rootItems, false) : selectedItems;

            // The summary in Tag is NoneText when nothing is selected, AllText when every
            // top-level item is selected, and otherwise the labels of the topmost selected items
            // joined by Separator. With top-level X unselected but its child Y selected, and
            // top-level W selected, the text is Y's label, then Separator, then W's label.
            if (selectedRootItems.Count == 0)
            {
                this.Tag = NoneText;
            }
            else if (rootItems.All(item => item.Selected))
            {
                // Reached only when there is at least one top-level item, since an empty list ends
                // in the NoneText branch.
                this.Tag = AllText;
            }
            else
            {
                var titles = selectedRootItems.Select(item => item.Label);

                this.Tag = string.Join(Separator, titles);
            }

            if (!textOnly)
            {
                // Each full update stores a new list, and the event is raised even when the
                // selected set has not changed.
                this.SelectedItems = selectedItems;

                this.RaiseEvent(new RoutedEventArgs(SelectedItemsChangedEvent));
            }
        }
    }
}
