/*
 * Keeps a group header grid aligned with a main data grid inside the control template. After the
 * template is applied, each LayoutUpdated of the main grid copies its column widths and display
 * orders onto the header grid's columns, sizes a spacer to the main grid's vertical scroll bar and
 * aligns horizontal offsets. Scrolling the main grid pushes its horizontal offset to the header
 * grid. The scroll viewers are found lazily, on the first layout pass in which both grids'
 * templates are ready. Unloading detaches the layout handler and loading attaches it again.
 */
using log4net;
using NORVOLOR.Mustang.Common;
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace NORVOLOR.Mustang.Controls
{
    public class GroupingDataGrid : ColumnAwareDataGrid
    {
        public static readonly DependencyProperty BindableSelectedItemsProperty = DependencyProperty.Register(nameof(BindableSelectedItems), typeof(IList), typeof(GroupingDataGrid), new PropertyMetadata(null));

        /// <summary>
        /// These template parts are fetched by name in OnApplyTemplate, while the scroll viewers
        /// and the scroll bar below are filled in later by MainDataGridLayoutUpdated.
        /// </summary>
        private GroupHeaderDataGrid groupDataGrid;
        private ColumnAwareDataGrid mainDataGrid;
        private ScrollViewer mainDataGridScrollViewer;
        private ScrollViewer groupDataGridScrollViewer;
        private ScrollBar mainDataGridVerticalScrollBar;
        private ContentControl groupGridSpacer;

        public IList BindableSelectedItems
        {
            get { return (IList)GetValue(BindableSelectedItemsProperty); }
            set { SetValue(BindableSelectedItemsProperty, value); }
        }

        static GroupingDataGrid()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GroupingDataGrid), new FrameworkPropertyMetadata(typeof(GroupingDataGrid)));
        }

        public GroupingDataGrid()
        {
            this.Unloaded += OnUnloaded;
            this.Loaded += OnLoaded;
        }

        /// <summary>
        /// Reattaches to layout when the grid is loaded again.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // mainDataGrid is still null before the template is applied; in that case
            // OnApplyTemplate starts tracking instead.
            if (mainDataGrid != null)
            {
                InitializeColumnTracking();
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (mainDataGrid != null)
            {
                // The layout handler is detached while the control is unloaded, and
                // SyncDisplayIndicesToModel is then called on the main grid.
                UninitializeColumnTracking();

                mainDataGrid.SyncDisplayIndicesToModel();
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.groupDataGrid = GetTemplateChild("PART_GroupDataGrid") as GroupHeaderDataGrid;
            this.groupGridSpacer = GetTemplateChild("PART_GroupGridSpacer") as ContentControl;
            this.mainDataGrid = GetTemplateChild("PART_MainDataGrid") as ColumnAwareDataGrid;

            // The parts are cast with as, so a part that is missing or of the wrong type leaves
            // its field null.
            InitializeColumnTracking();

        }

        protected virtual void InitializeScrollTracking()
        {
            // AddHandler is used because ScrollChanged is a routed event raised by scroll viewers
            // inside the main grid. MainDataGridScrollChanged filters out the ones it does not
            // want.
            mainDataGrid.AddHandler(ScrollViewer.ScrollChangedEvent, new RoutedEventHandler(MainDataGridScrollChanged));
        }

        protected void ScrollToHorizontalOffset(double horizontalOffset)
        {
            // Both viewers are moved to the same offset so the header columns stay above their
            // data columns.
            mainDataGridScrollViewer.ScrollToHorizontalOffset(horizontalOffset);
            groupDataGridScrollViewer.ScrollToHorizontalOffset(horizontalOffset);
        }

        protected virtual bool UpdateScrollWidths(Visibility visibility, Visibility computedVisibility, double actualWidth)
        {
            var needsUpdate = false;

            // The spacer mirrors the main grid's vertical scroll bar, so the header area gives up
            // the same width. Each value is compared before it is written, so a layout pass that
            // finds nothing different writes nothing.
            if (groupGridSpacer.Visibility != computedVisibility)
            {
                groupGridSpacer.Visibility = computedVisibility;
                needsUpdate = true;
            }

            if (groupGridSpacer.Width != actualWidth)
            {
                groupGridSpacer.Width = actualWidth;
                needsUpdate = true;
            }

            return needsUpdate;
        }

        protected virtual bool UpdateSlaveColumns(int columnIndex, double actualWidth, int displayIndex)
        {
            var needsUpdate = false;

            // Columns are matched by index, so the header grid needs at least as many columns as
            // the main grid. The actual width is assigned as a pixel length.
            var groupDataGridColumn = groupDataGrid.Columns[columnIndex];
            if (groupDataGridColumn.Width.Value != actualWidth)
            {
                groupDataGridColumn.Width = actualWidth;
                needsUpdate = true;
            }

            if (groupDataGridColumn.DisplayIndex != displayIndex)
            {
                groupDataGridColumn.DisplayIndex = displayIndex;
                needsUpdate = true;
            }
            return needsUpdate;
        }


        private void InitializeColumnTracking()
        {
            // Removing the handler before adding it keeps a single subscription, because both
            // OnApplyTemplate and OnLoaded call this method.
            mainDataGrid.LayoutUpdated -= MainDataGridLayoutUpdated;
            mainDataGrid.LayoutUpdated += MainDataGridLayoutUpdated;
        }

        private void UninitializeColumnTracking()
        {
            mainDataGrid.LayoutUpdated -= MainDataGridLayoutUpdated;
        }



        private void MainDataGridLayoutUpdated(object sender, EventArgs e)
        {
            // The scroll viewers exist only after both grids' templates are applied; until then
            // the pass returns early and the lookup is retried on the next LayoutUpdated. Once
            // both viewers are found, this block, and with it InitializeScrollTracking, does not
            // run again.
            if (mainDataGridScrollViewer == null || groupDataGridScrollViewer == null)
            {
                this.mainDataGridScrollViewer = mainDataGrid.Template.FindName("DG_ScrollViewer", mainDataGrid) as ScrollViewer;
                this.groupDataGridScrollViewer = groupDataGrid.Template.FindName("DG_ScrollViewer", groupDataGrid) as ScrollViewer;

                if (mainDataGridScrollViewer == null || groupDataGridScrollViewer == null)
                {
                    return;
                }

                this.mainDataGridVerticalScrollBar = mainDataGridScrollViewer.Template.FindName("PART_VerticalScrollBar", mainDataGridScrollViewer) as ScrollBar;
                
                InitializeScrollTracking();
            }

            var needsUpdate = false;

            // For example, if main column 2 is 150 wide at display index 0 and header column 2 is
            // 120 wide at index 2, both values are copied and needsUpdate becomes true.
            for (var i = 0; i < mainDataGrid.Columns.Count; i++)
            {
                var dataGridColumn = mainDataGrid.Columns[i];

                needsUpdate |= UpdateSlaveColumns(i, dataGridColumn.ActualWidth, dataGridColumn.DisplayIndex);
            }

            needsUpdate |= UpdateScrollWidths(this.mainDataGridVerticalScrollBar.Visibility, mainDataGridScrollViewer.ComputedVerticalScrollBarVisibility, this.mainDataGridVerticalScrollBar.ActualWidth);

            // Here the main grid follows the header grid's offset, while MainDataGridScrollChanged
            // copies in the other direction. The scroll call is made whenever a column, the spacer
            // or the two offsets differed.
            var desiredHorizontalOffset = groupDataGridScrollViewer.HorizontalOffset;
            if (mainDataGridScrollViewer.HorizontalOffset != desiredHorizontalOffset)
            {
                needsUpdate = true;
            }

            if (needsUpdate)
            {
                mainDataGridScrollViewer.ScrollToHorizontalOffset(desiredHorizontalOffset);
            }
        }

        private void MainDataGridScrollChanged(object sender, RoutedEventArgs e)
        {
            // The handler is registered as a RoutedEventHandler, so the arguments are cast back;
            // arguments of any other type are ignored.
            var scrollChangedEventArgs = e as ScrollChangedEventArgs;

            if (scrollChangedEventArgs == null)
            {
                return;
            }

            // ScrollChanged bubbles from any ScrollViewer inside the main grid, and the offset is
            // taken only from the main grid's own scroll viewer.
            if (!(e.OriginalSource is ScrollViewer scrollViewer) || scrollViewer != mainDataGridScrollViewer)
            {
                return;
            }

            var newHorizontalOffset = scrollViewer.HorizontalOffset;

            groupDataGridScrollViewer.ScrollToHorizontalOffset(newHorizontalOffset);
        }
    }
}
