/*
 * A layer-toggling combo box that lists only layers whose image data is an EbsdMapImage, taken
 * from the layers of a LayerMap. Other layer kinds are skipped. After repopulating, the inherited
 * selection is restored.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using NORVOLOR.Mustang.Data.Image;
using NORVOLOR.Mustang.Data.Image.EbsdMap;

namespace NORVOLOR.Mustang.Controls
{
    public class EbsdMapLayerTogglingComboBox : ImageLayerTogglingComboBox
    {
        static EbsdMapLayerTogglingComboBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EbsdMapLayerTogglingComboBox), new FrameworkPropertyMetadata(typeof(EbsdMapLayerTogglingComboBox)));
        }

        protected override ReadOnlyObservableCollection<ImageLayer> GetImageLayersCollections(IImageCorrection imageCorrection)
        {
            // Returns an empty read-only collection when there is no correction or its data is not
            // a LayerMap, so PopulateComboBox never receives null.
            return (imageCorrection?.ImageData as LayerMap)?.ImageLayers ?? new ReadOnlyObservableCollection<ImageLayer>(new ObservableCollection<ImageLayer>());
        }

        protected override void PopulateComboBox(ReadOnlyObservableCollection<ImageLayer> imageLayers)
        {
            Items.Clear();
            foreach (ImageLayer imageLayer in imageLayers)
            {
                if (imageLayer.ImageCorrection?.ImageData is not EbsdMapImage)
                {
                    continue;
                }

                // The display text is the layer label with OESuffix removed and trimmed. The
                // toggle action does nothing.
                Items.Add(new ImageLayerTogglingComboBoxItem(
                    imageLayer.ImageCorrection.Label.Replace(OESuffix, string.Empty).Trim(),
                    imageLayer,
                    () => { }));
            }

            SetSelectedItem();
        }
    }
}
