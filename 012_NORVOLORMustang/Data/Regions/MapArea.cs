using System;
using System.ComponentModel;
using System.Windows;

namespace NORVOLOR.Mustang.Data.Regions
{
    /// <summary>
    /// The area of a map to acquire. ChordRegion is the area in image units, on whole map pixels
    /// of PixelSize; ScreenRegion is the outline shown for it. Image units are fractions of the
    /// field width, which is FullScaleDeflectionmm wide on the specimen.
    /// </summary>
    public class MapArea : INotifyPropertyChanged
    {
        private RectangleRegion chordRegion = new RectangleRegion();
        private bool lockAspectRatio;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The width (and height) of one map pixel in image units.</summary>
        public double PixelSize { get; set; } = 1;

        public double FullScaleDeflectionmm { get; set; } = 1;

        public RectangleRegion ChordRegion
        {
            get { return chordRegion; }
            set
            {
                chordRegion = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ChordRegion)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ScreenRegion)));
            }
        }

        /// <summary>The outline shown on screen: the chord region.</summary>
        public RectangleRegion ScreenRegion => ChordRegion;

        /// <summary>Whether a resize keeps the width-to-height ratio.</summary>
        public bool LockAspectRatio
        {
            get { return lockAspectRatio; }
            set
            {
                lockAspectRatio = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LockAspectRatio)));
            }
        }

        /// <summary>Width over height; 1 for an empty area.</summary>
        public double AspectRatio => ChordRegion.Rectangle.Height > 0 ? ChordRegion.Rectangle.Width / ChordRegion.Rectangle.Height : 1;

        public int WidthPixels => (int)Math.Round(ChordRegion.Rectangle.Width / PixelSize);

        public int HeightPixels => (int)Math.Round(ChordRegion.Rectangle.Height / PixelSize);

        public long AreaPixels2 => (long)WidthPixels * HeightPixels;

        public double WidthUM => ChordRegion.Rectangle.Width * FullScaleDeflectionmm * 1000;

        public double HeightUM => ChordRegion.Rectangle.Height * FullScaleDeflectionmm * 1000;

        public double AreaUM2 => WidthUM * HeightUM;
    }
}
