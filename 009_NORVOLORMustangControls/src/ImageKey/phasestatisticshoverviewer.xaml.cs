/*
 * Hover panel that shows a list of phase statistics held in a dependency property. The constructor
 * makes the control its own data context, so the XAML can bind to that property. Initialize fills
 * the list from hover data of the expected type.
 */
using NORVOLOR.Mustang.Controls.ExportImage;
using NORVOLOR.Mustang.Controls.ImageKey;
using NORVOLOR.Mustang.Controls.ImageKey.OFS;
using NORVOLOR.Mustang.Data.Ebsd;
using NORVOLOR.Mustang.Data.Image.EbsdMap;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace NORVOLOR.Mustang.Controls.ImageKey
{
    /// <summary>
    /// Interaction logic for PhaseStatisticsHoverViewer.xaml
    /// </summary>
    public partial class PhaseStatisticsHoverViewer : UserControl
    {
        public static readonly DependencyProperty PhaseStatisticsProperty =
            DependencyProperty.Register("PhaseStatistics",
                typeof(IEnumerable<IPhaseStatistic>),
                typeof(PhaseStatisticsHoverViewer));

        public IEnumerable<IPhaseStatistic> PhaseStatistics
        {
            get { return (IEnumerable<IPhaseStatistic>)GetValue(PhaseStatisticsProperty); }
            set { SetValue(PhaseStatisticsProperty, value); }
        }

        public PhaseStatisticsHoverViewer()
        {
            InitializeComponent();
            // Makes PhaseStatistics the binding source for the XAML.
            DataContext = this;
        }

        public void Initialize(object hoverData)
        {
            var phaseHoverData = hoverData as PhaseStatisticsHoverData;

            // Null or any other hover data type leaves PhaseStatistics unchanged.
            if (phaseHoverData != null)
            {
                // Only the full-region statistics are shown.
                PhaseStatistics = phaseHoverData.FullRegionStatistics;
            }
        }
    }
}
