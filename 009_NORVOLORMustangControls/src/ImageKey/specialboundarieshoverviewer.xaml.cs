/*
 * Hover panel for special boundaries that shows a title and a list of boundary pens. Both are held
 * in dependency properties, which the XAML binds to because the control is its own data context.
 * Initialize copies both from SpecialBoundariesHoverData and ignores any other input. As an
 * IHoverViewer, it reports that it offers no image export.
 */
using NORVOLOR.Mustang.Controls.ImageKey.OFS;
using NORVOLOR.Mustang.Data.Image.EbsdMap;
using NORVOLOR.Mustang.EBSD.Common;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace NORVOLOR.Mustang.Controls.ImageKey
{
    /// <summary>
    /// 特殊晶界显示 控件的交互逻辑
    /// </summary>
    public partial class SpecialBoundariesHoverViewer : UserControl, IHoverViewer
    {
        public static readonly DependencyProperty HoverViewTitleProperty =
            DependencyProperty.Register("HoverViewTitle",
            typeof(string),
            typeof(SpecialBoundariesHoverViewer));

        public string HoverViewTitle
        {
            get { return (string)GetValue(HoverViewTitleProperty); }
            set { SetValue(HoverViewTitleProperty, value); }
        }

        public static readonly DependencyProperty BoundariesProperty =
            DependencyProperty.Register("Boundaries",
                typeof(IEnumerable<IBoundaryPen>),
                typeof(SpecialBoundariesHoverViewer));

        public IEnumerable<IBoundaryPen> Boundaries
        {
            get { return (IEnumerable<IBoundaryPen>)GetValue(BoundariesProperty); }
            set { SetValue(BoundariesProperty, value); }
        }

        public SpecialBoundariesHoverViewer()
        {
            InitializeComponent();
            // Makes HoverViewTitle and Boundaries the binding source for the XAML.
            DataContext = this;
        }

        public void Initialize(object hoverData)
        {
            var boundaryHoverData = hoverData as SpecialBoundariesHoverData;

            // Null or any other hover data type leaves the title and boundaries as they were.
            if (boundaryHoverData != null)
            {
                HoverViewTitle = boundaryHoverData.Title;
                Boundaries = boundaryHoverData.Boundaries;
            }

        }
        /// <summary>
        /// Always false, so this viewer offers no export.
        /// </summary>
        public bool SupportsExport { get { return false; } }

        /// <summary>
        /// Always null, which matches SupportsExport returning false.
        /// </summary>
        public Controls.ExportImage.ExportImageView ExportImageView { get { return null; } }
    }
}
