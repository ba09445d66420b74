/*
 * A WPF hover view that shows phase statistics in two grids: one for the full region and one for
 * reanalyzed phases. Initialize accepts hover data and, when it is PhaseStatisticsHoverData,
 * copies its two collections into dependency properties that the XAML binds against, because the
 * control is its own DataContext. The reanalyzed grid is shown only when its collection has items.
 * Each time either grid loads or resizes, the widths of its column groups are summed and announced
 * through PropertyChanged so bindings on those width properties refresh. Image export is not
 * offered for this view.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using NORVOLOR.Mustang.Controls.ExportImage;
using NORVOLOR.Mustang.Controls.ImageKey;

using NORVOLOR.Mustang.Data.Ebsd;
using NORVOLOR.Mustang.Data.Image.EbsdMap;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// Interaction logic for PhaseStatisticsTable.xaml
    /// </summary>
    public partial class PhaseStatisticsTable : UserControl, System.ComponentModel.INotifyPropertyChanged, IHoverViewer
    {
        public static readonly DependencyProperty PhasesStatisticsProperty =
            DependencyProperty.Register(
                "PhasesStatistics",
                typeof(IEnumerable<IPhaseStatistic>),
                typeof(PhaseStatisticsTable));

        /// <summary>
        /// Registered without a change callback, so setting this property does not by itself notify
        /// the computed ReanalyzedStatisticsTableVisibility; Initialize raises that notification
        /// explicitly.
        /// </summary>
        public static readonly DependencyProperty ReanalyzedPhasesStatisticsProperty =
            DependencyProperty.Register(
                "ReanalyzedPhasesStatistics",
                typeof(IEnumerable<IPhaseStatistic>),
                typeof(PhaseStatisticsTable));

        public IEnumerable<IPhaseStatistic> PhasesStatistics
        {
            get { return (IEnumerable<IPhaseStatistic>)GetValue(PhasesStatisticsProperty); }
            set { SetValue(PhasesStatisticsProperty, value); }
        }

        public IEnumerable<IPhaseStatistic> ReanalyzedPhasesStatistics
        {
            get { return (IEnumerable<IPhaseStatistic>)GetValue(ReanalyzedPhasesStatisticsProperty); }
            set { SetValue(ReanalyzedPhasesStatisticsProperty, value); }
        }

        public PhaseStatisticsTable()
        {
            this.InitializeComponent();
            // Binding to the control itself lets the XAML read the statistics, the visibility and
            // the computed column widths directly from these properties.
            this.DataContext = this;
        }
        /// <summary>
        /// Null or any other data type is ignored, so the previously shown statistics stay in
        /// place.
        /// </summary>
        public void Initialize(object hoverData)
        {
            PhaseStatisticsHoverData phaseStatisticHoverData = hoverData as PhaseStatisticsHoverData;

            if (null != phaseStatisticHoverData)
            {
                this.PhasesStatistics = phaseStatisticHoverData.FullRegionStatistics;
                this.ReanalyzedPhasesStatistics = phaseStatisticHoverData.ReanalyzedPhasesStatistics;
                // Raised after ReanalyzedPhasesStatistics is assigned, because the visibility
                // getter reads that property and must see the new collection.
                this.OnPropertyChanged(nameof(ReanalyzedStatisticsTableVisibility));
            }
        }

        /// <summary>
        /// Collapsed both for null and for an empty collection. Any() enumerates the sequence each
        /// time the binding reads this property.
        /// </summary>
        public Visibility ReanalyzedStatisticsTableVisibility
        {
            get
            {
                if (this.ReanalyzedPhasesStatistics != null && this.ReanalyzedPhasesStatistics.Any())
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Filled only by UpdateFullStatisticsColumnSizes, so all three widths stay at zero until
        /// the full grid has raised Loaded or SizeChanged.
        /// </summary>
        double fullStatisticsGeneralColumnsWidth;
        public double FullStatisticsGeneralColumnsWidth => fullStatisticsGeneralColumnsWidth;

        double fullStatisticsBCColumnsWidth;
        public double FullStatisticsBCColumnsWidth => fullStatisticsBCColumnsWidth;

        double fullStatisticsMADRelatedColumnsWidth;
        public double FullStatisticsMADRelatedColumnsWidth => fullStatisticsMADRelatedColumnsWidth;

        /// <summary>
        /// Loaded gives the first widths once the grid is in the tree, while SizeChanged keeps the
        /// sums current after later resizes; both handlers are needed to cover each case.
        /// </summary>
        private void FullStatisticsDataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            this.UpdateFullStatisticsColumnSizes();
        }

        private void FullStatisticsDataGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.UpdateFullStatisticsColumnSizes();
        }

        private void UpdateFullStatisticsColumnSizes()
        {
            // Sums the four general columns, for example 80 + 30 + 60 + 50 = 220
            // device-independent pixels.
            fullStatisticsGeneralColumnsWidth = FullPhaseColumn.ActualWidth + FullColorColumn.ActualWidth + FullFractionColumn.ActualWidth + FullCountColumn.ActualWidth;

            fullStatisticsBCColumnsWidth = FullMeanBCColumn.ActualWidth + FullMeanSDBCColumn.ActualWidth + FullMinBCColumn.ActualWidth + FullMaxBCColumn.ActualWidth;

            fullStatisticsMADRelatedColumnsWidth = FullMeanMADColumn.ActualWidth + FullSDMADColumn.ActualWidth + FullMinMADColumn.ActualWidth + FullMaxMADColumn.ActualWidth;

            // Notifications are sent only after all three fields are assigned, so any binding that
            // reads more than one width sees a consistent set.
            this.OnPropertyChanged(nameof(FullStatisticsGeneralColumnsWidth));
            this.OnPropertyChanged(nameof(FullStatisticsBCColumnsWidth));
            this.OnPropertyChanged(nameof(FullStatisticsMADRelatedColumnsWidth));
        }

        double reanalyzedStatisticsGeneralColumnsWidth;
        public double ReanalyzedStatisticsGeneralColumnsWidth => reanalyzedStatisticsGeneralColumnsWidth;

        double reanalyzedStatisticsBCColumnsWidth;
        public double ReanalyzedStatisticsBCColumnsWidth => reanalyzedStatisticsBCColumnsWidth;

        double reanalyzedStatisticsMADRelatedColumnsWidth;
        public double ReanalyzedStatisticsMADRelatedColumnsWidth => reanalyzedStatisticsMADRelatedColumnsWidth;
        /// <summary>
        /// Does the same for the reanalyzed grid that FullStatisticsDataGrid_Loaded does for the
        /// full grid, using its own column set.
        /// </summary>
        private void ReanalyzedStatisticsDataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            this.UpdateReanalyzedStatisticsColumnSizes();
        }

        private void ReanalyzedStatisticsDataGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.UpdateReanalyzedStatisticsColumnSizes();
        }

        /// <summary>
        /// Uses the same grouping as UpdateFullStatisticsColumnSizes: four general columns, four BC
        /// columns and four MAD columns, each added into its own total.
        /// </summary>
        private void UpdateReanalyzedStatisticsColumnSizes()
        {
            reanalyzedStatisticsGeneralColumnsWidth = ReanalyzedPhaseColumn.ActualWidth + ReanalyzedColorColumn.ActualWidth + ReanalyzedFractionColumn.ActualWidth + ReanalyzedCountColumn.ActualWidth;

            reanalyzedStatisticsBCColumnsWidth = ReanalyzedMeanBCColumn.ActualWidth + ReanalyzedMeanSDBCColumn.ActualWidth + ReanalyzedMinBCColumn.ActualWidth + ReanalyzedMaxBCColumn.ActualWidth;

            reanalyzedStatisticsMADRelatedColumnsWidth = ReanalyzedMeanMADColumn.ActualWidth + ReanalyzedSDMADColumn.ActualWidth + ReanalyzedMinMADColumn.ActualWidth + ReanalyzedMaxMADColumn.ActualWidth;

            this.OnPropertyChanged(nameof(ReanalyzedStatisticsGeneralColumnsWidth));
            this.OnPropertyChanged(nameof(ReanalyzedStatisticsBCColumnsWidth));
            this.OnPropertyChanged(nameof(ReanalyzedStatisticsMADRelatedColumnsWidth));
        }

        #region Override of the INotifyPropertyChanged interface

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local variable means the null check and the call use the
            // same handler list, even if subscribers change between them.
            System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;

            if (null != handler)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion Override of the INotifyPropertyChanged interface

        /// <summary>
        /// Part of IHoverViewer: this view reports no export support, and its ExportImageView is
        /// null to match.
        /// </summary>
        public bool SupportsExport => false;

        public ExportImageView ExportImageView => null;
    }
}
