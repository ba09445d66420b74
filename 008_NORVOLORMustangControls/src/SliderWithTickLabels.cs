using System.Windows.Controls;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// A slider whose tick labels are placed by TickBarLabelMarginConverter against the tick bar
    /// named BottomTick in its template.
    /// </summary>
    public class SliderWithTickLabels : Slider
    {
    }
}
