using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NORVOLOR.Mustang.Data.Image;

namespace NORVOLOR.Mustang.Data.Calibration.Fsd
{
    /// <summary>
    /// The position of a forescatter diode around the EBSD detector.
    /// </summary>
    public enum FsdDiodePosition
    {
        Top,
        Bottom,
        Left,
        Right,
        BackAll,
    }

    /// <summary>
    /// What a forescatter diode image recorded: the diodes whose signals it holds.
    /// </summary>
    public class FsdImageInfo
    {
        public IList<FsdDiodePosition> Channels { get; set; } = new List<FsdDiodePosition>();
    }

    /// <summary>
    /// A forescatter image mixed from the diodes' images, one layer a diode image (an
    /// ElectronImage with an FsdImageInfo).
    /// </summary>
    public class FsdMixedImage : ImageData
    {
        public FsdMixedImage(IEnumerable<ImageLayer> imageLayers)
        {
            ImageLayers = new ReadOnlyObservableCollection<ImageLayer>(new ObservableCollection<ImageLayer>(imageLayers));
        }

        public ReadOnlyObservableCollection<ImageLayer> ImageLayers { get; }

        /// <summary>Shows every layer with its grey levels inverted, or back as recorded.</summary>
        public void InverseImageLayers()
        {
            foreach (var layer in ImageLayers)
            {
                layer.Inverted = !layer.Inverted;
            }
        }

        /// <summary>
        /// Inverts the layers of the back diodes (BackAll); false when there are none.
        /// </summary>
        public bool InverseBackImageLayers()
        {
            var backLayers = ImageLayers.Where(layer =>
                ((layer.ImageCorrection?.ImageData as ElectronImage)?.ImageInfo as FsdImageInfo)?.Channels.Contains(FsdDiodePosition.BackAll) == true).ToList();
            foreach (var layer in backLayers)
            {
                layer.Inverted = !layer.Inverted;
            }

            return backLayers.Count > 0;
        }
    }
}
