/*
 * Builds the entries of an image layer combo box for electron images. A layer map contributes its
 * own layers, a lone electron or FSD mixed image is wrapped as one new layer, and anything else
 * gives an empty list. Each FSD mixed image layer gets two preset entries whose actions pick which
 * sublayers of the mixed image are visible from their FSD diode channels. In TKD mode these
 * actions also invert layers, auto-adjust brightness or gamma and remember the adjusted image.
 * ApplyTkdCorrectionToFsdMixedImage then reapplies the adjustment matching the user's last pick,
 * at most once per rebuild.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using NORVOLOR.Mustang.Data.Calibration.Fsd;
using NORVOLOR.Mustang.Data.Image;
using NORVOLOR.Mustang.Utilities;

namespace NORVOLOR.Mustang.Controls
{
    public class ElectronImageTogglingComboBox : ImageLayerTogglingComboBox
    {
        /// <summary>
        /// Set each time TKD entries are built and cleared by ApplyTkdCorrectionToFsdMixedImage, so
        /// that correction runs at most once per rebuild.
        /// </summary>
        private bool newFsdMixedImageTkd;
        /// <summary>
        /// Image correction last adjusted by a TKD entry's action; while it is null,
        /// ApplyTkdCorrectionToFsdMixedImage does nothing.
        /// </summary>
        private IImageCorrection currentFsdTkdImage;

        public ElectronImageTogglingComboBox() : base() { }

        /// <summary>
        /// Read only in PopulateComboBox, so a change takes effect on the next rebuild of the
        /// entries.
        /// </summary>
        public bool IsEbsdTkd { get; set; }

        static ElectronImageTogglingComboBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ElectronImageTogglingComboBox), new FrameworkPropertyMetadata(typeof(ElectronImageTogglingComboBox)));
        }

        /// <summary>
        /// The base class subscribes to the returned collection; the one-layer collections built
        /// here keep no other reference to their inner list, so only layer maps can trigger later
        /// rebuilds.
        /// </summary>
        protected override ReadOnlyObservableCollection<ImageLayer> GetImageLayersCollections(IImageCorrection imageCorrection)
        {
            // A null correction falls to the default case and yields an empty collection rather
            // than null.
            switch (imageCorrection?.ImageData)
            {
                case LayerMap layerMap:
                    return layerMap.ImageLayers;
                case ElectronImage _:
                case FsdMixedImage _:
                    return new ReadOnlyObservableCollection<ImageLayer>(new ObservableCollection<ImageLayer>(new ImageLayer(imageCorrection).ToEnumerable()));
                default:
                    return new ReadOnlyObservableCollection<ImageLayer>(new ObservableCollection<ImageLayer>());
            }
        }

        protected override void PopulateComboBox(ReadOnlyObservableCollection<ImageLayer> imageLayers)
        {
            // Cleared first because this runs both on the first fill and on every later change
            // notification.
            Items.Clear();
            foreach (var imageLayer in imageLayers)
            {
                // Layers with a null correction or any other data type get no entry.
                switch (imageLayer.ImageCorrection?.ImageData)
                {
                    // Both entries share the same ImageLayer, so the base selection loop shows
                    // that layer and the action then sets visibility on the mixed image's own
                    // sublayers.
                    case FsdMixedImage mixedImage:
                        if (IsEbsdTkd)
                        {
                            newFsdMixedImageTkd = true;
                            // Darkfield shows sublayers with a Right, Bottom or BackAll channel;
                            // for example a sublayer with channels Left and Top is hidden and one
                            // with Right is shown.
                            Items.Add(new ImageLayerTogglingComboBoxItem(Properties.Resources.FsdTkdDarkfield, imageLayer, () => {
                                foreach (var otherLayer in mixedImage.ImageLayers)
                                {
                                    var channels = otherLayer.ImageCorrection?.ImageData is ElectronImage image ? (image.ImageInfo as FsdImageInfo)?.Channels : null;
                                    otherLayer.Visible = channels.Any(channel => channel == FsdDiodePosition.Right || channel == FsdDiodePosition.Bottom || channel == FsdDiodePosition.BackAll);
                                }
                                this.currentFsdTkdImage = imageLayer.ImageCorrection;
                                // AutoBrightness is applied only when InverseBackImageLayers
                                // reports true.
                                if (mixedImage.InverseBackImageLayers())
                                {
                                    imageLayer.ImageCorrection.AutoBrightness();
                                    this.currentFsdTkdImage = imageLayer.ImageCorrection;
                                }
                            }));
                            // Oriented darkfield drops Bottom from the channel set, then always
                            // inverts the layers and applies AutoGamma.
                            Items.Add(new ImageLayerTogglingComboBoxItem(Properties.Resources.FsdTkdOrientedDarkfield, imageLayer, () => {
                                foreach (var otherLayer in mixedImage.ImageLayers)
                                {
                                    var channels = otherLayer.ImageCorrection?.ImageData is ElectronImage image ? (image.ImageInfo as FsdImageInfo)?.Channels : null;
                                    otherLayer.Visible = channels.Any(channel => channel == FsdDiodePosition.Right || channel == FsdDiodePosition.BackAll);
                                }
                                mixedImage.InverseImageLayers();
                                imageLayer.ImageCorrection.AutoGamma();
                                this.currentFsdTkdImage = imageLayer.ImageCorrection;
                            }));
                        }
                        else
                        {
                            // Same channel set as TKD darkfield, but with no inversion or auto
                            // adjustment.
                            Items.Add(new ImageLayerTogglingComboBoxItem(Properties.Resources.FsdTopoOrientation, imageLayer, () => {
                                foreach (var otherLayer in mixedImage.ImageLayers)
                                {
                                    var channels = otherLayer.ImageCorrection?.ImageData is ElectronImage image ? (image.ImageInfo as FsdImageInfo)?.Channels : null;
                                    otherLayer.Visible = channels.Any(channel => channel == FsdDiodePosition.Right || channel == FsdDiodePosition.Bottom || channel == FsdDiodePosition.BackAll);
                                }
                            }));
                            // Z contrast shows only sublayers with a Left or Top channel.
                            Items.Add(new ImageLayerTogglingComboBoxItem(Properties.Resources.FsdZContrast, imageLayer, () => {
                                foreach (var otherLayer in mixedImage.ImageLayers)
                                {
                                    var channels = otherLayer.ImageCorrection?.ImageData is ElectronImage image ? (image.ImageInfo as FsdImageInfo)?.Channels : null;
                                    otherLayer.Visible = channels.Any(channel => channel == FsdDiodePosition.Left || channel == FsdDiodePosition.Top);
                                }
                            }));
                        }
                        break;
                    case ElectronImage electronImage:
                        // The action is empty because the base selection loop already makes this
                        // layer the only visible one.
                        Items.Add(new ImageLayerTogglingComboBoxItem(imageLayer.ImageCorrection.Label.Replace(OESuffix, string.Empty), imageLayer, () => { }));
                        break;
                }
            }
            // Reselects by name, so an entry picked before the rebuild stays selected if an entry
            // with the same name was built again.
            SetSelectedItem();
        }

        internal void ApplyTkdCorrectionToFsdMixedImage()
        {
            // Does nothing when the control is inactive, no TKD entries were built since the last
            // call, or no TKD action has run yet.
            if (IsActive && newFsdMixedImageTkd && currentFsdTkdImage != null)
            {
                if (UserSelectedImageName == Properties.Resources.FsdTkdOrientedDarkfield)
                {
                    currentFsdTkdImage.AutoGamma();
                }
                else if (UserSelectedImageName == Properties.Resources.FsdTkdDarkfield)
                {
                    currentFsdTkdImage.AutoBrightness();
                }
                // Cleared even when the remembered name matches neither TKD entry.
                newFsdMixedImageTkd = false;
            }
        }
    }
}
