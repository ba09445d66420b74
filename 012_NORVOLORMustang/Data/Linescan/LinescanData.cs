using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using NORVOLOR.Mustang.Utilities;

namespace NORVOLOR.Mustang.Data.Linescan
{
    /// <summary>
    /// The values measured at the points of a line across an image, such as the counts of an
    /// element's X-ray window, with how a viewer draws them.
    /// </summary>
    public class LinescanData : INotifyPropertyChanged
    {
        private readonly float[] values;
        private readonly object valuesLock = new object();
        private string label;
        private int referencePointPositionOnLine = -1;
        private Color displayColor = Colors.Black;
        private double displayThickness = 1;

        /// <summary>Initializes an empty line of the given points over an acquisition area.</summary>
        public LinescanData(ILinescanPositionInfo positionInfo, ScannedAreaOfInterest acquisitionArea)
        {
            PositionInfo = positionInfo;
            AcquisitionArea = acquisitionArea;
            values = new float[positionInfo.NumberOfPoints];
        }

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Raised when values of points change.</summary>
        public event EventHandler<LineDataChangedEventArgs> DataChanged;

        /// <summary>Gets where the line lies.</summary>
        public ILinescanPositionInfo PositionInfo { get; }

        /// <summary>Gets the scanned area the line was measured on, or null; its field width scales distances.</summary>
        public ScannedAreaOfInterest AcquisitionArea { get; }

        /// <summary>Gets the number of points.</summary>
        public int NumberOfPoints => values.Length;

        /// <summary>Gets or sets the upper limit of the viewer's value axis.</summary>
        public double ViewerYAxisLimit { get; set; } = 1;

        /// <summary>Gets or sets the name shown for the line.</summary>
        public string Label
        {
            get => label;
            set => Set(ref label, value, nameof(Label));
        }

        /// <summary>Gets or sets the index of the point marked as the reference, or -1.</summary>
        public int ReferencePointPositionOnLine
        {
            get => referencePointPositionOnLine;
            set => Set(ref referencePointPositionOnLine, value, nameof(ReferencePointPositionOnLine));
        }

        /// <summary>Gets or sets the colour the line is drawn in.</summary>
        public Color DisplayColor
        {
            get => displayColor;
            set => Set(ref displayColor, value, nameof(DisplayColor));
        }

        /// <summary>Gets or sets the thickness the line is drawn with.</summary>
        public double DisplayThickness
        {
            get => displayThickness;
            set => Set(ref displayThickness, value, nameof(DisplayThickness));
        }

        /// <summary>Stores measured values from a point on and raises DataChanged for them.</summary>
        public void SetValues(int startIndex, float[] newValues)
        {
            lock (valuesLock)
            {
                Array.Copy(newValues, 0, values, startIndex, newValues.Length);
            }
            DataChanged?.Invoke(this, new LineDataChangedEventArgs(startIndex, newValues.Length));
        }

        /// <summary>A copy of the values, lent from the shared buffers; dispose it when done.</summary>
        public CachedBuffer<float> DataValues()
        {
            var buffer = BufferManager<float>.Default.GetBuffer(values.Length, false);
            lock (valuesLock)
            {
                Array.Copy(values, buffer.Data, values.Length);
            }
            return buffer;
        }

        /// <summary>The value at a point.</summary>
        public float GetPixelValue(int index)
        {
            lock (valuesLock)
            {
                return values[index];
            }
        }

        /// <summary>
        /// The point as a viewer plots it: its distance from the start of the line in micrometres
        /// (relative distance times the field width in mm, times 1000), and its value.
        /// </summary>
        public static Point GetDataPointFromIndex(LinescanData linescan, int index)
        {
            return new Point(linescan.GetDistance(index), linescan.GetPixelValue(index));
        }

        /// <summary>The plotted point whose distance is closest to the given one.</summary>
        public Point GetClosestDataPointFromXPosition(double x)
        {
            if (NumberOfPoints == 0)
            {
                return new Point();
            }
            int closest = 0;
            for (int i = 1; i < NumberOfPoints; i++)
            {
                if (Math.Abs(GetDistance(i) - x) < Math.Abs(GetDistance(closest) - x))
                {
                    closest = i;
                }
            }
            return GetDataPointFromIndex(this, closest);
        }

        private double GetDistance(int index)
        {
            double fieldWidthMm = AcquisitionArea?.FullScaleDeflectionmm ?? 1.0;
            return (PositionInfo.GetIdealisedPointLocation(index) - PositionInfo.Start).Length * fieldWidthMm * 1000.0;
        }

        private void Set<T>(ref T field, T value, string name)
        {
            if (!Equals(field, value))
            {
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
