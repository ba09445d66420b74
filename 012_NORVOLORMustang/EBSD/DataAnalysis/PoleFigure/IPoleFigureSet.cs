using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace NORVOLOR.Mustang.EBSD.DataAnalysis.PoleFigure
{
    /// <summary>
    /// Pole figures drawn side by side with one intensity scale.
    /// </summary>
    public interface IPoleFigureSet : INotifyPropertyChanged
    {
        /// <summary>Raised when figures' data, contours or labels have changed.</summary>
        event EventHandler<PoleFigureSetChangedArgs> PoleFigureSetDataChanged;

        /// <summary>Gets the set's label.</summary>
        string Label { get; }

        /// <summary>Gets the figures, from left to right.</summary>
        IList<IPoleFigureBase> PoleFigures { get; }

        /// <summary>Gets the lowest intensity of the set.</summary>
        double MinimumMUD { get; }

        /// <summary>Gets the highest intensity of the set.</summary>
        double MaximumMUD { get; }

        /// <summary>Gets or sets the size the set is calculated for.</summary>
        Size Size { get; set; }
    }

    /// <summary>
    /// What has changed in a pole figure set.
    /// </summary>
    public class PoleFigureSetChangedArgs : EventArgs
    {
        /// <summary>Gets or sets whether the labels have changed.</summary>
        public bool AnnotationsChanged { get; set; }

        /// <summary>Gets or sets whether the scattered-data images have changed.</summary>
        public bool BitmapChanged { get; set; }

        /// <summary>Gets or sets whether the contours have changed.</summary>
        public bool ContourLinesChanged { get; set; }
    }

    /// <summary>
    /// Display choices of pole figures.
    /// </summary>
    public interface IPoleFigureDisplaySettings : INotifyPropertyChanged
    {
        /// <summary>Gets whether the latitude/longitude grid is drawn.</summary>
        bool ShowGreatCircles { get; }
    }
}
