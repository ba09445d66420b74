/*
 * Lists phase discrimination statistics in a hover panel with a counts column that can be shown or
 * hidden, and lets the panel export itself as an image. Initialize takes the hover data and a
 * show-counts flag, fills PhaseStatistics and sets CountsColumnWidth. The XAML reads both through
 * the self DataContext.
 */
using NORVOLOR.Mustang.Controls.ExportImage;
using NORVOLOR.Mustang.Data.Ebsd;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace NORVOLOR.Mustang.Controls.ImageKey
{
    /// <summary>
    /// Interaction logic for PhaseDiscriminationStatisticsHoverViewer.xaml
    /// </summary>
    public partial class PhaseDiscriminationStatisticsHoverViewer : UserControl, IHoverViewer
    {
        #region Dependency Properties

        public static readonly DependencyProperty PhaseStatisticsProperty =
            DependencyProperty.Register(
                "PhaseStatistics",
                typeof(IEnumerable<IPhaseDiscriminationStatistics>),
                typeof(PhaseDiscriminationStatisticsHoverViewer)
            );

        public static readonly DependencyProperty CountsColumnWidthProperty =
            DependencyProperty.Register(
                "CountsColumnWidth",
                typeof(string),
                typeof(PhaseDiscriminationStatisticsHoverViewer),
                new UIPropertyMetadata("Auto")
            );

        /// <summary>
        /// Gets or sets the IEnumerable containing the phase statistics
        /// </summary>
        public IEnumerable<IPhaseDiscriminationStatistics> PhaseStatistics
        {
            get { return (IEnumerable<IPhaseDiscriminationStatistics>)GetValue(PhaseStatisticsProperty); }
            set
            {
                SetValue(PhaseStatisticsProperty, value);
            }
        }

        public string CountsColumnWidth
        {
            get { return (string)GetValue(CountsColumnWidthProperty); }
            set
            {
                SetValue(CountsColumnWidthProperty, value);
            }
        }

        #endregion Dependency Properties


        #region Constructor

        public PhaseDiscriminationStatisticsHoverViewer()
        {
            InitializeComponent();
            this.DataContext = this;
        }
        #endregion Constructor

        #region IHoverViewer Implementation

        public void Initialize(object hoverData, bool showCounts)
        {
            Data.Image.EbsdMap.PhaseDiscriminationStatisticsHoverData phaseDiscriminationStatisticsData = hoverData as Data.Image.EbsdMap.PhaseDiscriminationStatisticsHoverData;

            // Hover data of any other type, or null, leaves the previously set statistics in
            // place, but the counts width below is still updated.
            if (phaseDiscriminationStatisticsData != null)
            {
                this.PhaseStatistics = phaseDiscriminationStatisticsData.PhaseStatistics;
            }

            // With showCounts false the width string becomes "0", so the counts column takes no
            // space. With true it becomes a fixed 100 instead of the Auto default.
            this.CountsColumnWidth = showCounts ? "100" : "0";
        }

        public bool SupportsExport
        {
            get { return true; }
        }

        public ExportImageView ExportImageView
        {
            get
            {
                // Each read creates a new export, so the exported image reflects the statistics
                // and column width at that moment.
                PhaseDiscriminationStatisticsHoverViewerExport export = new PhaseDiscriminationStatisticsHoverViewerExport(this);
                return export == null ? null : export.ConstructExportImageView();
            }
        }
        #endregion IHoverViewer Implementation
    }
}
