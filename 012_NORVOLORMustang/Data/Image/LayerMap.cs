using System.Collections.ObjectModel;

namespace NORVOLOR.Mustang.Data.Image
{
    /// <summary>
    /// A composite image made of layers, each an image of its own (a layered map).
    /// </summary>
    public class LayerMap : ImageData
    {
        public LayerMap()
        {
            Layers = new ObservableCollection<ImageLayer>();
            ImageLayers = new ReadOnlyObservableCollection<ImageLayer>(Layers);
        }

        public ReadOnlyObservableCollection<ImageLayer> ImageLayers { get; }

        /// <summary>The layers, in drawing order.</summary>
        protected ObservableCollection<ImageLayer> Layers { get; }
    }
}
