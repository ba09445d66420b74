using System;
using System.Collections.Generic;
using NORVOLOR.Mustang.Data.Ebsd;
using NORVOLOR.Mustang.EBSD.Common;

namespace NORVOLOR.Mustang.Data.Image.EbsdMap
{
    /// <summary>
    /// What the phase statistics hover view of a map's key shows: the statistics of the whole
    /// region and, if the map was reanalysed, of the reanalysed phases.
    /// </summary>
    public class PhaseStatisticsHoverData
    {
        /// <summary>Gets or sets the statistics over the whole region.</summary>
        public IEnumerable<IPhaseStatistic> FullRegionStatistics { get; set; }

        /// <summary>Gets or sets the statistics of the reanalysed phases, empty or null if none.</summary>
        public IEnumerable<IPhaseStatistic> ReanalyzedPhasesStatistics { get; set; }
    }

    /// <summary>
    /// What the phase discrimination hover view shows.
    /// </summary>
    public class PhaseDiscriminationStatisticsHoverData
    {
        /// <summary>Gets or sets the statistics of each phase.</summary>
        public IEnumerable<IPhaseDiscriminationStatistics> PhaseStatistics { get; set; }
    }

    /// <summary>
    /// What the grain boundaries hover view shows.
    /// </summary>
    public class GrainBoundariesHoverData
    {
        /// <summary>Gets or sets the view's title.</summary>
        public string Title { get; set; }

        /// <summary>Gets or sets each boundary pen with its share of the boundary length.</summary>
        public IEnumerable<BoundaryPenAndPercentage> BoundaryPensAndPercentage { get; set; }
    }

    /// <summary>
    /// A boundary pen with its share of the boundary length.
    /// </summary>
    public class BoundaryPenAndPercentage
    {
        /// <summary>Gets or sets the pen.</summary>
        public IGrainBoundaryPen Pen { get; set; }

        /// <summary>Gets or sets the share of the boundary length, in percent.</summary>
        public double Percentage { get; set; }
    }

    /// <summary>
    /// What the histogram hover view of a map shows.
    /// </summary>
    public class HistogramHoverData
    {
        /// <summary>Gets or sets the view's title.</summary>
        public string Title { get; set; }

        /// <summary>Gets or sets the map whose histogram is shown.</summary>
        public IMapImageWithHistogram MapImageWithHistogram { get; set; }

        /// <summary>Gets or sets the colour scale the map uses.</summary>
        public DisplayColorScaleType DisplayColorScaleType { get; set; }

        /// <summary>Gets or sets the lowest value shown.</summary>
        public double XAxisMin { get; set; }

        /// <summary>Gets or sets the highest value shown.</summary>
        public double XAxisMax { get; set; }
    }

    /// <summary>
    /// A map image that keeps the histogram of its values.
    /// </summary>
    public interface IMapImageWithHistogram
    {
        /// <summary>Raised when the histogram has changed.</summary>
        event EventHandler HistogramDataChanged;

        /// <summary>Gets the histogram, null while there is none.</summary>
        HistogramData RawHistogramData { get; }
    }

    /// <summary>
    /// A histogram: bin i counts the values from i * BinWidth to (i + 1) * BinWidth.
    /// </summary>
    public class HistogramData
    {
        /// <summary>Gets or sets the width of a bin.</summary>
        public double BinWidth { get; set; }

        /// <summary>Gets or sets the counts, bin by bin.</summary>
        public IList<double> Bins { get; set; }
    }
}
