using System.Windows.Media;

namespace NORVOLOR.Mustang.Data.Image.EbsdMap
{
    /// <summary>
    /// The statistics of one phase over a region of an EBSD map: its share of the indexed points,
    /// and their band contrast (BC) and mean angular deviation (MAD).
    /// </summary>
    public interface IPhaseStatistic
    {
        /// <summary>Gets the phase's name.</summary>
        string Phase { get; }

        /// <summary>Gets the phase's colour in the map.</summary>
        Color Color { get; }

        /// <summary>Gets the phase's fraction of the region's points.</summary>
        double Fraction { get; }

        /// <summary>Gets the number of the phase's points.</summary>
        int Count { get; }

        /// <summary>Gets the mean band contrast.</summary>
        double MeanBC { get; }

        /// <summary>Gets the standard deviation of the band contrast.</summary>
        double SDBC { get; }

        /// <summary>Gets the lowest band contrast.</summary>
        double MinBC { get; }

        /// <summary>Gets the highest band contrast.</summary>
        double MaxBC { get; }

        /// <summary>Gets the mean MAD, in degrees.</summary>
        double MeanMAD { get; }

        /// <summary>Gets the standard deviation of the MAD.</summary>
        double SDMAD { get; }

        /// <summary>Gets the lowest MAD.</summary>
        double MinMAD { get; }

        /// <summary>Gets the highest MAD.</summary>
        double MaxMAD { get; }
    }
}
