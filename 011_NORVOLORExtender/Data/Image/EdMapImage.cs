/*
 * Holds one float per pixel of an element image, written through SetValue and read through
 * GetData, which filters a copy. AutoBrightness and Save both read through GetData, so the display
 * range and the saved file reflect the current filter. One lock guards the values and the filter
 * settings. After Dispose, SetValue does nothing and GetData throws ObjectDisposedException.
 */
using System;
using System.Linq;

namespace NORVOLOR.Extender.Data.Image
{
    /// <summary>
    /// An element's image from an ED map, filled by a map processor.
    /// </summary>
    internal sealed class EdMapImage : IEdMapImage
    {
        private readonly object syncLock = new object();
        /// <summary>
        /// Line-by-line values, indexed y * Width + x; null once disposed.
        /// </summary>
        private float[] values;
        private ImageFilter filter;
        private ImageFilterSize filterSize;

        public EdMapImage(string label, int width, int height, double pixelSize)
        {
            Label = label;
            Width = width;
            Height = height;
            PixelSize = pixelSize;
            values = new float[width * height];
        }

        /// <inheritdoc />
        public string Label { get; }

        /// <inheritdoc />
        public int Width { get; }

        /// <inheritdoc />
        public int Height { get; }

        /// <inheritdoc />
        public int BinFactor
        {
            get { return 1; }
        }

        /// <summary>Gets the pixel size, as a fraction of the field width.</summary>
        public double PixelSize { get; }

        /// <summary>Gets the lowest value shown, set by <see cref="AutoBrightness"/>.</summary>
        public float DisplayMinimum { get; private set; }

        /// <summary>Gets the highest value shown, set by <see cref="AutoBrightness"/>.</summary>
        public float DisplayMaximum { get; private set; }

        /// <summary>
        /// Sets a pixel's counts per live second.
        /// </summary>
        public void SetValue(int x, int y, float value)
        {
            lock (syncLock)
            {
                if (values != null)
                {
                    values[(y * Width) + x] = value;
                }
            }
        }

        /// <inheritdoc />
        public void GetData(float[] data)
        {
            float[] copy;
            lock (syncLock)
            {
                if (values == null)
                {
                    throw new ObjectDisposedException(nameof(EdMapImage));
                }

                // Filtering runs under the lock so that neither the values nor the filter change
                // midway. The copy goes to the caller outside the lock.
                copy = Filter(values, filter, filterSize);
            }

            // Copies copy.Length values, so data must hold at least Width × Height elements.
            Array.Copy(copy, data, copy.Length);
        }

        /// <inheritdoc />
        public void AutoBrightness()
        {
            var data = new float[Width * Height];
            GetData(data);
            // Both limits come from filtered data, so changing the filter calls for calling this
            // again.
            DisplayMinimum = data.Min();
            DisplayMaximum = data.Max();
        }

        /// <inheritdoc />
        public void SetImageFilter(ImageFilter filter, ImageFilterSize size)
        {
            // A Kuwahara filter or no filter ignores the size. Only a Gaussian needs one.
            if (filter == ImageFilter.Gaussian && size == ImageFilterSize.N_A)
            {
                throw new ArgumentException("A Gaussian filter needs a size.", nameof(size));
            }

            lock (syncLock)
            {
                this.filter = filter;
                filterSize = size;
            }
        }

        /// <inheritdoc />
        public byte[] Save()
        {
            var data = new float[Width * Height];
            GetData(data);
            // Reads from the filtered snapshot, so the file matches what GetData returns.
            return DataFormat.SaveImage(Label, Width, Height, PixelSize, (x, y) => data[(y * Width) + x]);
        }

        /// <inheritdoc />
        public void Dispose()
        {
            lock (syncLock)
            {
                values = null;
            }
        }

        private float[] Filter(float[] source, ImageFilter kind, ImageFilterSize size)
        {
            if (kind == ImageFilter.N_A)
            {
                // Even with no filter, callers get a clone and never the live array.
                return (float[])source.Clone();
            }

            var result = new float[source.Length];
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    // Any size other than Size3x3 gives a reach of 2, a 5 × 5 window.
                    result[(y * Width) + x] = kind == ImageFilter.Gaussian
                        ? Gaussian(source, x, y, size == ImageFilterSize.Size3x3 ? 1 : 2)
                        : Kuwahara(source, x, y);
                }
            }

            return result;
        }

        private float Gaussian(float[] source, int x, int y, int reach)
        {
            // Sigma is half the reach: 0.5 for 3 × 3 and 1 for 5 × 5.
            double sigma = reach / 2.0, sum = 0, weights = 0;
            for (int dy = -reach; dy <= reach; dy++)
            {
                for (int dx = -reach; dx <= reach; dx++)
                {
                    int px = x + dx, py = y + dy;
                    if (px >= 0 && py >= 0 && px < Width && py < Height)
                    {
                        // With sigma 0.5, an edge neighbour weighs e^-2 ≈ 0.135 and a diagonal
                        // neighbour e^-4 ≈ 0.018, against 1 for the centre.
                        double w = Math.Exp(-((dx * dx) + (dy * dy)) / (2 * sigma * sigma));
                        sum += w * source[(py * Width) + px];
                        weights += w;
                    }
                }
            }

            // Dividing by the in-image weights alone keeps edge pixels from darkening. The centre
            // always counts, so weights is never zero.
            return (float)(sum / weights);
        }

        private float Kuwahara(float[] source, int x, int y)
        {
            // The quadrants are tried in the order (-2,-2), (-2,0), (0,-2), (0,0), and a tie keeps
            // the earlier one.
            double best = double.MaxValue, mean = source[(y * Width) + x];
            foreach (int qx in new[] { -2, 0 })
            {
                foreach (int qy in new[] { -2, 0 })
                {
                    // Each 3 × 3 quadrant has the pixel as a corner and is clipped to the image.
                    // It always holds the pixel itself, so it is never empty.
                    var quadrant = Enumerable.Range(0, 9)
                        .Select(i => new { X = x + qx + (i % 3), Y = y + qy + (i / 3) })
                        .Where(p => p.X >= 0 && p.Y >= 0 && p.X < Width && p.Y < Height)
                        .Select(p => (double)source[(p.Y * Width) + p.X])
                        .ToList();
                    double m = quadrant.Average();
                    double variance = quadrant.Average(v => (v - m) * (v - m));
                    // At a corner such as (0,0), the first quadrant holds only the pixel, so its
                    // variance is 0 and the pixel keeps its own value.
                    if (variance < best)
                    {
                        best = variance;
                        mean = m;
                    }
                }
            }

            return (float)mean;
        }
    }
}
