/*
 * Pairs one data point of any type with a WPF screen position. Both values are set once in the
 * constructor, since the setters are private.
 */
using System.Windows;

namespace NORVOLOR.Mustang.Controls
{
    internal class DataPointScreenPosition<T>
    {
        public DataPointScreenPosition(T dataPoint, Point screenPosition)
        {
            DataPoint = dataPoint;
            ScreenPosition = screenPosition;
        }

        public T DataPoint { get; private set; }

        public Point ScreenPosition { get; private set; }
    }
}
