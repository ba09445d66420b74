/*
 * Abstract combo box that lists the image layers of the bound ImageCorrection and shows only the
 * chosen one. When the property changes while IsActive is set, it gets the layer collection from
 * the subclass, fills the items through PopulateComboBox and subscribes to the collection's
 * changes so the items are rebuilt on the dispatcher, disposing the previous subscription first.
 * Choosing an item makes its layer the only visible one, runs its action and records its name as
 * the user's choice. SetSelectedItem, called by subclasses after filling the items, selects
 * without recording: it restores that name or falls back to the first visible layer.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using NORVOLOR.Mustang.Data.Image;
using NORVOLOR.Mustang.ReactiveExtensions;

namespace NORVOLOR.Mustang.Controls
{
    public abstract class ImageLayerTogglingComboBox : ComboBox
    {
        /// <summary>
        /// Null until the user first picks an entry; it survives rebuilds and is not cleared when
        /// no entry with this name exists.
        /// </summary>
        protected string UserSelectedImageName { get; private set; }
        protected string OESuffix { get; }

        /// <summary>
        /// Checked only when ImageCorrection changes, so setting it later does not fill the list by
        /// itself.
        /// </summary>
        public bool IsActive { get; set; }

        protected ImageLayerTogglingComboBox()
        {
            // Stays disabled until SetSelectedItem finds more than one entry.
            IsEnabled = false;
            OESuffix = Properties.Resources.EbsdOptimizeExperimentNodeLabelSuffix;
        }

        // ImageCorrectionProperty
        public static readonly DependencyProperty ImageCorrectionProperty =
            DependencyProperty.Register(nameof(ImageCorrection), typeof(IImageCorrection), typeof(ImageLayerTogglingComboBox),
                new PropertyMetadata(null, OnImageCorrectionChanged));

        public IImageCorrection ImageCorrection
        {
            get => (IImageCorrection)GetValue(ImageCorrectionProperty);
            set => SetValue(ImageCorrectionProperty, value);
        }

        private IDisposable imageLayersCollectionChangedSubscription;
        /// <summary>
        /// True while SetSelectedItem runs, so programmatic selections are not stored as the user's
        /// choice.
        /// </summary>
        private bool ignoreSelectedItem;

        private static void OnImageCorrectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ImageLayerTogglingComboBox comboBox)
            {
                var imageCorrection = e.NewValue as IImageCorrection;
                comboBox.OnImageCorrectionChanged(imageCorrection);
            }
        }

        private void OnImageCorrectionChanged(IImageCorrection imageCorrection)
        {
            if (!IsActive)
            {
                return;
            }
            // Disposed before the new collection is fetched, so the old collection can no longer
            // trigger rebuilds.
            imageLayersCollectionChangedSubscription?.Dispose();
            imageLayersCollectionChangedSubscription = null;
            var imageLayers = GetImageLayersCollections(imageCorrection);

            if (imageLayers != null)
            {
                // Change notifications go through Choke with a 200 ms span and
                // ObserveOnDispatcher, so PopulateComboBox, which edits Items, runs on the UI
                // thread.
                imageLayersCollectionChangedSubscription = imageLayers
                    .FromCollectionChanged()
                    .Choke(TimeSpan.FromMilliseconds(200))
                    .ObserveOnDispatcher()
                    .Subscribe(_ => PopulateComboBox(imageLayers));

                // Filled at once rather than waiting for a change notification.
                PopulateComboBox(imageLayers);
            }
            else
            {
                Items.Clear();
            }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 1)
            {
                throw new InvalidOperationException("Only a single item is expected to be selected!");
            }

            if (e.AddedItems.Count == 1)
            {
                if (e.AddedItems[0] is ImageLayerTogglingComboBoxItem selectedEntry)
                {
                    foreach (var item in Items.OfType<ImageLayerTogglingComboBoxItem>())
                    {
                        // For example, with entries for layers A, A and B, picking either A entry
                        // sets A visible and B hidden.
                        item.ImageLayer.Visible = item.ImageLayer == selectedEntry.ImageLayer;
                    }

                    // The action runs after the visibility loop has finished, so
                    // it can override visibility for the layers of the mixed image.
                    selectedEntry.ItemSelectedAction.Invoke();
                    if (!ignoreSelectedItem)
                    {
                        UserSelectedImageName = selectedEntry.ItemName;
                    }
                }
            }
            // The base call raises the SelectionChanged event.
            base.OnSelectionChanged(e);
        }

        protected void SetSelectedItem()
        {
            ignoreSelectedItem = true;

            // With no user choice yet, the first entry whose layer is visible is selected.
            if (string.IsNullOrEmpty(UserSelectedImageName))
            {
                // use the visible image layer
                SelectedItem = GetDefaultItemToSelect();
            }
            else
            {
                // use the image layer specified by user
                var selectedItem = Items.OfType<ImageLayerTogglingComboBoxItem>()
                                        .FirstOrDefault(item => item.ItemName == UserSelectedImageName);
                // If the remembered name is absent, the fallback is used, but the name is kept so
                // a later rebuild containing it restores it.
                SelectedItem = selectedItem ?? GetDefaultItemToSelect();
            }
            // Zero or one entry leaves the control disabled.
            IsEnabled = Items?.Count > 1;

            ignoreSelectedItem = false;
        }

        private ImageLayerTogglingComboBoxItem GetDefaultItemToSelect()
        {
            // Returns null when no layer is visible, which clears the selection.
            return Items.OfType<ImageLayerTogglingComboBoxItem>()
                    .FirstOrDefault(item => item.ImageLayer.Visible);
        }

        protected abstract ReadOnlyObservableCollection<ImageLayer> GetImageLayersCollections(IImageCorrection imageCorrection);

        protected abstract void PopulateComboBox(ReadOnlyObservableCollection<ImageLayer> imageLayers);
    }
}
