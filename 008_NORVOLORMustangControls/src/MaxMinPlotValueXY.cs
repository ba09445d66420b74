namespace NORVOLOR.Mustang.Controls
{
    using System;
    using System.Windows;
    using global::NORVOLOR.Mustang.Common;

    /// <summary>
    /// Tracks the data-space extent of points; Width and Height here mean the X and Y values.
    /// </summary>
    internal class MaxMinPlotValueXY
    {
        public MaxMinPlotValueXY()
        {
            // Starts inverted so the first value sets both the minimum and the maximum.
            this.MaxWidth = double.MinValue;
            this.MaxHeight = double.MinValue;
            this.MinWidth = double.MaxValue;
            this.MinHeight = double.MaxValue;
        }

        /// <summary>
        /// Compares newly expanded Maximum and Minimum Width.
        /// </summary>
        /// <param name="newValue">Width Value which is gathered from the <see cref="MarkerPointRenderingInfoGenerator.GenerateRenderingInfoForMarkerPoints"/>.</param>
        public void CompareSetWidth(double newValue)
        {
            this.MaxWidth = Math.Max(this.MaxWidth, newValue);
            this.MinWidth = Math.Min(this.MinWidth, newValue);
        }

        /// <summary>
        /// Compares newly expanded Maximum and Minimum Height.
        /// </summary>
        /// <param name="newValue">Height Value which is gathered from the <see cref="MarkerPointRenderingInfoGenerator.GenerateRenderingInfoForMarkerPoints"/>.</param>
        public void CompareSetHeight(double newValue)
        {
            this.MaxHeight = Math.Max(this.MaxHeight, newValue);
            this.MinHeight = Math.Min(this.MinHeight, newValue);
        }

        /// <summary>
        /// Gets the Max Width of the Markerpoints whole distribution.
        /// </summary>
        public double MaxWidth { get; private set; }

        /// <summary>
        /// Gets the Max Height of the Markerpoints whole distribution.
        /// </summary>
        public double MaxHeight { get; private set; }

        /// <summary>
        /// Gets the Minimum Width of the Markerpoints whole distribution.
        /// </summary>
        public double MinWidth { get; private set; }

        /// <summary>
        /// Gets the Minimum Height of the Markerpoints whole distribution.
        /// </summary>
        public double MinHeight { get; private set; }

        /// <summary>
        /// Converts Min and Max points into a rectangle. 
        /// </summary>
        /// <returns>Rectangle from the Min and Max Width and Height.</returns>
        public Rect ToRect()
        {
            // With no values recorded the minimum is above the maximum, so the size clamps to zero
            // and the rectangle starts at double.MaxValue.
            return new Rect(this.MinWidth, this.MinHeight, (this.MaxWidth - this.MinWidth).ClampMin(0.0), (this.MaxHeight - this.MinHeight).ClampMin(0.0));
        }
    }
}
