/*
 * Shows grain-boundary hover data in a legend. Initialize copies a title and a sequence of
 * boundary pens with percentages from a GrainBoundariesHoverData into dependency properties, which
 * the XAML binds to through the control itself as DataContext. The viewer takes no part in image
 * export: SupportsExport is always false and ExportImageView is always null.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using NORVOLOR.Mustang.Controls.ExportImage;
using NORVOLOR.Mustang.Data.Image.EbsdMap;

namespace NORVOLOR.Mustang.Controls.ImageKey
{
    /// <summary>
    /// Interaction logic for GrainBoundariesHoverViewer.xaml
    /// </summary>
    public partial class GrainBoundariesHoverViewer : UserControl, IHoverViewer
    {
        public static readonly DependencyProperty HoverViewTitleProperty =
            DependencyProperty.Register(nameof(HoverViewTitle), typeof(string), typeof(GrainBoundariesHoverViewer));

        public static readonly DependencyProperty BoundaryPensAndPercentageProperty =
            DependencyProperty.Register(nameof(BoundaryPensAndPercentage), typeof(IEnumerable<BoundaryPenAndPercentage>), typeof(GrainBoundariesHoverViewer));

        public string HoverViewTitle
        {
            get => (string)GetValue(HoverViewTitleProperty);
            set => SetValue(HoverViewTitleProperty, value);
        }

        public IEnumerable<BoundaryPenAndPercentage> BoundaryPensAndPercentage
        {
            get => (IEnumerable<BoundaryPenAndPercentage>)GetValue(BoundaryPensAndPercentageProperty);
            set => SetValue(BoundaryPensAndPercentageProperty, value);
        }

        public GrainBoundariesHoverViewer()
        {
            InitializeComponent();
            DataContext = this;
        }

        /// <summary>
        /// Input of any other type is ignored, which leaves the title and entries already bound
        /// unchanged.
        /// </summary>
        public void Initialize(object hoverData)
        {
            if (hoverData is GrainBoundariesHoverData grainBoundariesHoverData)
            {
                HoverViewTitle = grainBoundariesHoverData.Title;
                BoundaryPensAndPercentage = grainBoundariesHoverData.BoundaryPensAndPercentage;
            }
        }

        /// <summary>
        /// Returns whether or not the viewer or a child viewer supports ExportImage.
        /// </summary>
        public bool SupportsExport
        {
            // Because this is false, an ExpandedLegendWindow hosting this viewer collapses its
            // export context menu.
            get => false;
        }

        /// <summary>
        /// Returns the ExportImageView of this viewer or a child viewer.
        /// </summary>
        public ExportImageView? ExportImageView
        {
            get => null;
        }
    }
}
