/*
 * Legend contract exposing its items as a list of LegendItem.
 */
using System.Collections.Generic;

namespace NORVOLOR.Mustang.Controls.Spectrum
{
    public interface ISpectrumLegend
    {
        IList<LegendItem> Items { get; }
    }
}
