using System.ComponentModel;
using System.Windows;

namespace NORVOLOR.Mustang.Data.Image
{
    /// <summary>
    /// The data of an acquired image: its pixel grid on the specimen and the range of its values.
    /// </summary>
    public class ImageData : IImageData, INotifyPropertyChanged
    {
        private double minimum;
        private double maximum;

        public event PropertyChangedEventHandler PropertyChanged;

        public int ImageWidth { get; set; }

        public int ImageHeight { get; set; }

        public Point Offset { get; set; }

        public double PixelSize { get; set; }

        public object AcquisitionArea { get; set; }

        /// <summary>The smallest pixel value.</summary>
        public double Minimum
        {
            get { return minimum; }
            set { SetRangeEnd(ref minimum, value, nameof(Minimum)); }
        }

        /// <summary>The largest pixel value.</summary>
        public double Maximum
        {
            get { return maximum; }
            set { SetRangeEnd(ref maximum, value, nameof(Maximum)); }
        }

        private void SetRangeEnd(ref double field, double value, string propertyName)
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
