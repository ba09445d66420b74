/*
 * Holds one histogram bin from MinX to MaxX, counts the values added to it, sums them in BinValue
 * and lets Normalize divide that sum.
 */
using NORVOLOR.Mustang.Common;
using System;

namespace NORVOLOR.Mustang.Controls
{
    public class HistogramEntry : NotificationBase
    {
        public HistogramEntry(double minX, double maxX)
        {
            this.MinX = minX;
            this.MaxX = maxX;
        }

        /// <summary>
        /// BinValue still starts at zero here, even when a count is supplied.
        /// </summary>
        public HistogramEntry(double minX, double maxX, int count)
        {
            this.MinX = minX;
            this.MaxX = maxX;
            this.Count = count;
        }

        public double MinX { get; private set; }
        public double MaxX { get; private set; }
        public int Count { get; private set; }
        public double BinValue { get; private set; }

        public void AddValue(double value)
        {
            Count++;
            // For example, adding 2 and then 4 gives Count 2 and BinValue 6.
            BinValue += value;
        }

        public void Normalize(double denominator)
        {
            if (denominator == 0)
            {
                throw new ArgumentException("Cannot normalize value", "denominator");
            }

            // A negative denominator leaves BinValue unchanged. With BinValue 6 and a denominator
            // of 3, BinValue becomes 2.
            if (denominator > 0)
            {
                BinValue /= denominator;
            }
        }
    }
}
