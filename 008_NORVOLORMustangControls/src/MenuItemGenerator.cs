using System;
using System.Collections;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Xml;
using System.Xml.XPath;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// A selector capable of generating its item from a dynamic source and
    /// adding them into the MenuItem.ItemsSource.
    /// </summary>
    public class MenuItemGenerator : System.Windows.Controls.Primitives.Selector
    {
        #region DependencyProperties

        /// <summary>
        /// The property backing data for MenuItemDestination.
        /// </summary>
        /// <remarks>
        /// The MenuItemDestination property controls where the items in
        /// the source will be generated.
        /// </remarks>
        public static readonly DependencyProperty MenuItemDestinationProperty =
            DependencyProperty.Register("MenuItemDestination", typeof(MenuItem), typeof(MenuItemGenerator),
                new FrameworkPropertyMetadata(null,
                    new PropertyChangedCallback(OnMenuItemDestinationChanged)));

        #endregion DependencyProperties

        #region Constructors

        /// <summary>
        /// Initialize the MenuItemGenerator.
        /// </summary>
        public MenuItemGenerator()
        {
            // A MenuItemGenerator is not visible to the user
            this.Template = null;
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Gets/sets the MenuItem that will have the generated items added in.
        ///
        /// The elements in ItemsSource are converted into MenuItem objects
        /// and added into the MenuItem.  The header is chosen from the
        /// display member or a nice-printed version of the object. The Tag holds
        /// the object that was stored in the ItemsSource.
        /// </summary>
        public MenuItem MenuItemDestination
        {
            get { return (MenuItem)GetValue(MenuItemDestinationProperty); }
            set { SetValue(MenuItemDestinationProperty, value); }
        }

        #endregion Public Properties

        #region Event Handlers

        private static void OnMenuItemDestinationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MenuItemGenerator menuGenerator = (MenuItemGenerator)d;
            MenuItem oldMenuDestination = (MenuItem)e.OldValue;
            MenuItem newMenuDestintation = (MenuItem)e.NewValue;
            // This check does not help: the cast just above already throws for any object that is
            // not a MenuItemGenerator.
            if (menuGenerator != null)
            {
                menuGenerator.OnMenuItemDestinationChanged(oldMenuDestination, newMenuDestintation);
            }
        }

        #endregion Event Handlers

        #region Protected Methods

        /// <summary>
        /// This method is invoked when the ItemsSource property changes.
        /// </summary>
        /// <param name="oldValue">The old value of the ItemsSource property.</param>
        /// <param name="newValue">The new value of the ItemsSource property.</param>
        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            if (oldValue != newValue)
            {
                // Unsubscribe to collection change notifications from the old items source.
                INotifyCollectionChanged oldNotifyCC = oldValue as INotifyCollectionChanged;
                if (oldNotifyCC != null)
                {
                    // The handler is a new delegate built from the same instance method, so
                    // removing it matches the one added earlier.
                    oldNotifyCC.CollectionChanged -= new NotifyCollectionChangedEventHandler(OnSourceCollectionChanged);
                }

                // Update the menu items
                PopulateMenuItems();
                // Selections are refreshed after repopulating, because every new item starts
                // unchecked.
                UpdateMenuItemSelections();

                // Subscribe to collection change notifications from the new items source.
                INotifyCollectionChanged newNotifyCC = newValue as INotifyCollectionChanged;
                if (newNotifyCC != null)
                {
                    newNotifyCC.CollectionChanged += new NotifyCollectionChangedEventHandler(OnSourceCollectionChanged);
                }
            }
        }

        /// <summary>
        /// Update the IsChecked property of MenuItems in MenuItemDestination
        /// to reflect the selection.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            this.UpdateMenuItemSelections();
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Invoked when the MenuItemDestinations is changed. Updates
        /// the menu items displayed in the menu.
        /// </summary>
        /// <param name="oldValue">The previous menu item destination.</param>
        /// <param name="newValue">The newly chosen menu item destination.</param>
        private void OnMenuItemDestinationChanged(MenuItem oldValue, MenuItem newValue)
        {
            // A change of destination leaves the old menu's items and click handlers in place;
            // only the new menu is rebuilt.
            if (oldValue != newValue)
            {
                PopulateMenuItems();
                UpdateMenuItemSelections();
            }
        }

        /// <summary>
        /// Populate the MenuItemDestination with MenuItems
        /// from the generator's source.
        ///
        /// This method rebuilds the Items property completely.
        /// </summary>
        private void PopulateMenuItems()
        {
            // Add the collection to the MenuItem
            MenuItem menu = this.MenuItemDestination;
            IEnumerable menuSource = this.ItemsSource;
            if (menu == null)
            {
                return;
            }

            // The destination is fully cleared, so any items placed there by hand are lost on
            // every rebuild.
            menu.Items.Clear();
            if (menuSource != null)
            {
                // Read each item out of the source
                foreach (object sourceObject in menuSource)
                {
                    object obj = sourceObject;

                    // Attempt to read a display property
                    if (!string.IsNullOrEmpty(DisplayMemberPath))
                    {
                        // First try an XmlElement because XmlLinkedNode (the base
                        // class of XmlElement) supports properties.
                        XmlLinkedNode xmlNode = obj as XmlLinkedNode;
                        if (xmlNode != null)
                        {
                            XPathNavigator nav = xmlNode.CreateNavigator();
                            // For XML nodes DisplayMemberPath is read as an attribute name. A
                            // missing attribute gives an empty string, not the node itself.
                            obj = nav.GetAttribute(this.DisplayMemberPath, string.Empty);
                        }
                        else
                        {
                            // Only a simple public property name is supported, not a dotted path.
                            // A missing or null property falls back to the source object itself.
                            PropertyInfo displayProperty = sourceObject.GetType().GetProperty(this.DisplayMemberPath);
                            if (displayProperty != null)
                            {
                                object value = displayProperty.GetValue(sourceObject, null);
                                if (value != null)
                                {
                                    obj = value;
                                }
                            }
                        }
                    }

                    // Deduce a title by formatting the object.
                    string title;
                    IFormattable formattable = obj as IFormattable;
                    // ItemStringFormat applies only to IFormattable values; anything else uses
                    // ToString. A null item in the source would throw here.
                    if (!string.IsNullOrEmpty(this.ItemStringFormat) && formattable != null)
                    {
                        // If a format string was provided, use it
                        title = formattable.ToString(this.ItemStringFormat, null);
                    }
                    else
                    {
                        // Otherwise simply populate it with the element's object for a default ToString
                        title = obj.ToString();
                    }

                    var item = new MenuItem();
                    item.Header = title;
                    item.IsChecked = false;
                    item.Click += this.OnMenuItemClick;
                    // Tag keeps the original source object, not the display value, so selection
                    // and equality checks use the bound item.
                    item.Tag = sourceObject;
                    menu.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Update the IsChecked state of the MenuItems provided by the
        /// generator and placed into the MenuItemDestination.
        /// </summary>
        private void UpdateMenuItemSelections()
        {
            MenuItem menu = this.MenuItemDestination;
            IEnumerable menuSource = this.ItemsSource;
            if (menu == null || menuSource == null)
            {
                return;
            }

            // Check each generated item that holds the selected item
            foreach (MenuItem item in menu.Items)
            {
                if (item.Tag != null)
                {
                    // Equals decides the check mark, so every item equal to SelectedItem is
                    // checked, including duplicates.
                    item.IsChecked = item.Tag.Equals(SelectedItem);
                }
            }
        }

        /// <summary>
        /// Invoked when a child item is clicked by the user.
        /// The selection property will be changed to the value
        /// of the menu item.
        /// </summary>
        /// <param name="sender">The menu item that was clicked on.</param>
        /// <param name="e">The event arguments.</param>
        private void OnMenuItemClick(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            if (item != null && item.Tag != null)
            {
                // Setting SelectedItem goes through the Selector, which raises OnSelectionChanged
                // and refreshes the check marks.
                SelectedItem = item.Tag;
            }
        }

        /// <summary>
        /// Invoked when the source collection changes contents.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any collection change rebuilds the whole menu rather than applying the single
            // change.
            this.PopulateMenuItems();
            this.UpdateMenuItemSelections();
        }

        #endregion Private Methods
    }
}
