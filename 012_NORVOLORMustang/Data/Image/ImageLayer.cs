using System.ComponentModel;

namespace NORVOLOR.Mustang.Data.Image
{
    /// <summary>
    /// An image shown as one layer of a composite image, which may be hidden.
    /// </summary>
    public interface IImageLayer
    {
        IImageCorrection ImageCorrection { get; }

        bool Visible { get; set; }
    }

    /// <summary>
    /// An image shown as one layer of a composite image, which may be hidden or shown inverted.
    /// </summary>
    public class ImageLayer : IImageLayer, INotifyPropertyChanged
    {
        private bool visible = true;
        private bool inverted;

        public ImageLayer(IImageCorrection imageCorrection)
        {
            ImageCorrection = imageCorrection;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IImageCorrection ImageCorrection { get; }

        public bool Visible
        {
            get { return visible; }
            set { Set(ref visible, value, nameof(Visible)); }
        }

        /// <summary>Whether the layer's grey levels are shown inverted.</summary>
        public bool Inverted
        {
            get { return inverted; }
            set { Set(ref inverted, value, nameof(Inverted)); }
        }

        private void Set(ref bool field, bool value, string propertyName)
        {
            if (field == value)
            {
                return;
            }

            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
