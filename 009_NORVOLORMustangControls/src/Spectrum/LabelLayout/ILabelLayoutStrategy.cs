/*
 * Adjusts the layout of a list of label layout entries.
 */
using System.Collections.Generic;

namespace NORVOLOR.Mustang.Controls.Spectrum.LabelLayout
{

    public interface ILabelLayoutStrategy
    {
        void AdjustLabelLayout(IList<LabelLayoutInfo> infoList);
    }
}
