using System.Collections.Generic;

namespace NORVOLOR.Mustang.SpectrumAnalysis.Interfaces
{
    /// <summary>
    /// A line of an element drawn on a spectrum: where it lies and how high it is drawn.
    /// </summary>
    public class XrayLineMarker
    {
        /// <summary>Initializes the marker.</summary>
        public XrayLineMarker(XrayLineGroup lineGroup, double energy_keV, double relativeHeight, int order = 1)
        {
            LineGroup = lineGroup;
            Energy_keV = energy_keV;
            RelativeHeight = relativeHeight;
            Order = order;
        }

        /// <summary>Gets the line's group.</summary>
        public XrayLineGroup LineGroup { get; }

        /// <summary>Gets the line's energy, in keV.</summary>
        public double Energy_keV { get; }

        /// <summary>Gets the height drawn, relative to the axis' maximum (the strongest line 1).</summary>
        public double RelativeHeight { get; }

        /// <summary>Gets the reflection order (1 for energy-dispersive lines).</summary>
        public int Order { get; }
    }

    /// <summary>
    /// Gives the lines to mark for an element.
    /// </summary>
    public interface IXrayLineMarkerCalculator
    {
        /// <summary>The lines of an element, by atomic number.</summary>
        IList<XrayLineMarker> GetLineMarkers(short atomicNumber);
    }

    /// <summary>
    /// The lines an energy-dispersive spectrum shows for an element: Kα, Kβ, Lα, Lβ and Mα where
    /// the element has them, each series' α line at full height and its β line at its usual
    /// fraction of it.
    /// </summary>
    public class EdXrayLineMarkerCalculator : IXrayLineMarkerCalculator
    {
        /// <inheritdoc />
        public IList<XrayLineMarker> GetLineMarkers(short atomicNumber)
        {
            var markers = new List<XrayLineMarker>();
            Add(markers, XrayLineGroup.KA, XrayLineEnergies.KAlpha, atomicNumber, 1);
            Add(markers, XrayLineGroup.KB, XrayLineEnergies.KBeta, atomicNumber, atomicNumber < 19 ? 0.05 : 0.13);
            Add(markers, XrayLineGroup.LA, XrayLineEnergies.LAlpha, atomicNumber, 1);
            Add(markers, XrayLineGroup.LB, XrayLineEnergies.LBeta, atomicNumber, 0.6);
            Add(markers, XrayLineGroup.MA, XrayLineEnergies.MAlpha, atomicNumber, 1);
            return markers;
        }

        private static void Add(List<XrayLineMarker> markers, XrayLineGroup group, double[] energies, int atomicNumber, double relativeHeight)
        {
            if (atomicNumber >= 1 && atomicNumber <= energies.Length && energies[atomicNumber - 1] > 0)
            {
                markers.Add(new XrayLineMarker(group, energies[atomicNumber - 1], relativeHeight));
            }
        }
    }
}
