/*
 * Builds DataGrid columns from IDataColumn models, taken from ColumnsSource or passed to
 * AddColumn, and keeps lookup tables between each model, its grid column, its header item and its
 * parent group. InitializeColumns clears all of this through ResetColumns and rebuilds from
 * ColumnOrder, which sorts models by their stored display index and moves fixed ids to the front;
 * it runs when ColumnsSource or FixedColumnIds changes and on Loaded when the grid has no columns,
 * while Unloaded tears the columns down. Model visibility and width changes are pushed onto grid
 * columns, and grid display indices, plus widths when SyncColumnWidths is set, are copied back to
 * the models. User drags are constrained: moves involving fixed columns or that split a group are
 * undone, and moving a grouped column pulls its siblings along. Header clicks go through
 * SortColumn, which marks a single grid column.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using NORVOLOR.Mustang.Collections;
using NORVOLOR.Mustang.Common;
using NORVOLOR.Mustang.Diagnostics;
using NORVOLOR.Mustang.ReactiveExtensions;
using NORVOLOR.Mustang.Utilities;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// A <see cref="DataGridEx"/> control with additional support for <see cref="IDataColumn"/>model and functionality.
    /// </summary>
    public class ColumnAwareDataGrid : DataGridEx
    {      
        /// <summary>
        /// Any change rebuilds every column through OnColumnsSourceChanged and then raises
        /// ColumnOrderChanged.
        /// </summary>
        public static readonly DependencyProperty ColumnsSourceProperty = DependencyProperty.Register(
            "ColumnsSource", 
            typeof(IEnumerable<IDataColumn>), 
            typeof(ColumnAwareDataGrid),
            new PropertyMetadata(null, DataGridColumnSourceChanged));

        public static readonly DependencyProperty GroupedHeaderStyleProperty = DependencyProperty.Register(
            "GroupedHeaderStyle", 
            typeof(Style), 
            typeof(ColumnAwareDataGrid), 
            new PropertyMetadata(null));

        /// <summary>
        /// Read on each LayoutUpdated pass rather than through a change callback, so switching it
        /// on takes effect at the next layout pass.
        /// </summary>
        public static readonly DependencyProperty SyncColumnWidthsProperty = 
            DependencyProperty.Register(
                "SyncColumnWidths", 
                typeof(bool), 
                typeof(ColumnAwareDataGrid),
                new PropertyMetadata(false));

        public static readonly DependencyProperty SyncDisplayIndicesProperty =
            DependencyProperty.Register(
                "SyncDisplayIndices",
                typeof(bool),
                typeof(ColumnAwareDataGrid),
                new PropertyMetadata(false, DataGridSyncDisplayIndicesChanged));


        /// <summary>
        /// Any change rebuilds the columns; ColumnOrder matches these ids against model Ids
        /// ignoring case.
        /// </summary>
        public static readonly DependencyProperty FixedColumnIdsProperty = DependencyProperty.Register(
            "FixedColumnIds",
            typeof(IEnumerable<string>),
            typeof(ColumnAwareDataGrid),
            new PropertyMetadata(null, FixedColumnIdsChanged));

        /// <summary>
        /// Binds two-way by default, so the model picked by a header click in OnSorting reaches a
        /// bound source; its change callback re-marks the grid's sort arrows.
        /// </summary>
        public static readonly DependencyProperty SortColumnProperty = DependencyProperty.Register(
            "SortColumn",
            typeof(IDataColumn),
            typeof(ColumnAwareDataGrid),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, 
                DataGridSortColumnPropertyChanged));

        /// <summary>
        /// Two-way map between a model and its grid column; the reverse lookup is how grid events
        /// (sorting, reordering, display index changes) find their model. AddOrUpdate on insert
        /// means the last grid column created for a model wins.
        /// </summary>
        private readonly IReversibleDictionary<IDataColumn, DataGridColumn> dataColumnsDataGridColumns = new ReversibleDictionary<IDataColumn, DataGridColumn>();
        /// <summary>
        /// Used when a group is moved to set each sibling's position through its header item rather
        /// than through the grid column directly.
        /// </summary>
        private readonly IDictionary<IDataColumn, DataColumnHeaderItem> dataColumnsHeaderItems = new Dictionary<IDataColumn, DataColumnHeaderItem>();
        /// <summary>
        /// Lets a header item's DisplayIndex change reach its grid column; its values are also the
        /// set of columns whose sort arrows OnSortColumnChanged clears.
        /// </summary>
        private readonly IDictionary<DataColumnHeaderItem, DataGridColumn> dataGridColumnsHeaderItems = new Dictionary<DataColumnHeaderItem, DataGridColumn>();
        /// <summary>
        /// Holds entries only for sub-columns of grouped models; an ungrouped model has no entry,
        /// so lookups return null for it.
        /// </summary>
        private readonly IDictionary<IDataColumn, IGroupedDataColumn> groupedDataColumnsByDataColumns = new Dictionary<IDataColumn, IGroupedDataColumn>();
        /// <summary>
        /// Kept so ResetColumns can unhook and dispose every header item it created.
        /// </summary>
        private readonly IList<DataColumnHeaderItem> headerItems = new List<DataColumnHeaderItem>();
        /// <summary>
        /// Columns added through AddColumn that are not in ColumnsSource. Rebuilding the columns
        /// adds them again after the source's columns.
        /// </summary>
        private readonly IList<IDataColumn> addedDataColumns = new List<IDataColumn>();

        /// <summary>
        /// While true, OnColumnReordered returns at once, so any ColumnReordered raised while the
        /// grid itself restores a position or moves group siblings is not handled as a new user
        /// move.
        /// </summary>
        private bool reorderingGroup;
        /// <summary>
        /// Display index captured when a drag starts in OnColumnReordering; -1 when no drag is in
        /// progress or it was cancelled. OnColumnReordered uses it both to put a column back and to
        /// tell the direction of a move.
        /// </summary>
        private int reorderingColumnIndex = -1;
        /// <summary>
        /// Worked out only in ColumnOrder. It is zero when no fixed column ids are set and no
        /// model has a display index.
        /// </summary>
        private int fixedColumnCount;

        /// <summary>
        /// Raised after a ColumnsSource change and after a user move that is kept; moves that are
        /// put back do not raise it.
        /// </summary>
        public event EventHandler ColumnOrderChanged;

        /// <summary>
        /// ColumnDisplayIndexChanged is subscribed here unconditionally, so grid display indices
        /// are copied to models whatever SyncDisplayIndices holds.
        /// </summary>
        public ColumnAwareDataGrid()
        {
            ColumnReordering += OnColumnReordering;
            ColumnReordered += OnColumnReordered;
            LayoutUpdated += OnLayoutUpdated;
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            ColumnDisplayIndexChanged += OnColumnDisplayIndexChanged;
        }

        /// <summary>
        /// Gets or sets the columns source.
        /// </summary>
        public IEnumerable<IDataColumn> ColumnsSource
        {
            get => (IEnumerable<IDataColumn>)GetValue(ColumnsSourceProperty);
            set => SetValue(ColumnsSourceProperty, value);
        }

        /// <summary>
        /// Indicates whether column widths are automatically synchronized to their underlying <see cref="IDataColumn"/> model
        /// counterpart.
        /// </summary>
        public bool SyncColumnWidths
        {
            get => (bool)GetValue(SyncColumnWidthsProperty);
            set => SetValue(SyncColumnWidthsProperty, value);
        }

        /// <summary>
        /// Indicates whether display indices are automatically synchronized to their underlying <see cref="IDataColumn"/> model
        /// counterpart.
        /// </summary>
        public bool SyncDisplayIndices
        {       
            get => (bool)GetValue(SyncDisplayIndicesProperty);
            set => SetValue(SyncDisplayIndicesProperty, value);
        }

        public IEnumerable<string> FixedColumnIds
        {
            get => (IEnumerable<string>) GetValue(FixedColumnIdsProperty);
            set => SetValue(FixedColumnIdsProperty, value);
        }

        public Style GroupedHeaderStyle
        {
            get => (Style) GetValue(GroupedHeaderStyleProperty);
            set => SetValue(GroupedHeaderStyleProperty, value);
        }

        public IDataColumn SortColumn
        {
            get => (IDataColumn) GetValue(SortColumnProperty);
            set => SetValue(SortColumnProperty, value);
        }

        /// <summary>
        /// Raised from OnPropertyChanged before the base class handles the new ItemsSource.
        /// </summary>
        public event EventHandler<EventArgs> ItemsSourceChanged;

        /// <summary>
        /// Manually adds an <see cref="IDataColumn"/> to the <see cref="DataGrid"/>. This can be done prior to,
        /// or after setting the <see cref="ColumnsSource"/> property.
        /// </summary>
        public void AddColumn(IDataColumn dataColumn)
        {
            ArgumentValidator.ThrowIfNull(dataColumn, "dataColumn");

            // Source columns are also added through this method by InitializeColumns, so they are
            // left out here; only extra models are recorded, once each, to be re-added after every
            // rebuild.
            if (!addedDataColumns.Contains(dataColumn) && (ColumnsSource == null || !ColumnsSource.Contains(dataColumn)))
            {
                addedDataColumns.Add(dataColumn);
            }
            
            // A grouped model gets no grid column of its own: each sub-column becomes a column
            // that knows its group, which the group lookup and the header item rely on.
            if (dataColumn is IGroupedDataColumn group)
            {
                foreach (var subDataColumn in group.Columns)
                {
                    OnAddColumn(subDataColumn, group);
                }
            }
            else
            {
                OnAddColumn(dataColumn, null);
            }
        }

        /// <summary>
        /// Copies every grid column's current position onto its model, so the next ColumnOrder
        /// rebuild restores that order.
        /// </summary>
        public void SyncDisplayIndicesToModel()
        {
            foreach (var pair in dataColumnsDataGridColumns.Pairs)
            {
                var dataColumn = pair.Key;
                var dataGridColumn = pair.Value;

                dataColumn.DisplayIndex = dataGridColumn.DisplayIndex;
            }
        }

        /// <summary>
        /// Base is not called, so neither the Sorting event nor the grid's built-in sort runs;
        /// sorting is only expressed through the models' SortDirection and SortColumn.
        /// </summary>
        protected override void OnSorting(DataGridSortingEventArgs eventArgs)
        {
            eventArgs.Handled = true;

            var column = eventArgs.Column;

            // The previous model is reset even when the clicked column turns out to have no model
            // and the method returns below.
            if (SortColumn != null)
            {
                SortColumn.SortDirection = DataSortDirection.NotSorted;
            }

            if (!dataColumnsDataGridColumns.TryGetValueReverse(column, out var dataColumn))
            {
                return;
            }

            // Toggles the arrow: none or Descending becomes Ascending, Ascending becomes
            // Descending, so clicks go Ascending, Descending, Ascending.
            if (column.SortDirection == null || column.SortDirection == ListSortDirection.Descending)
            {
                column.SortDirection = ListSortDirection.Ascending;
            }
            else
            {
                column.SortDirection = ListSortDirection.Descending;
            }

            dataColumn.SortDirection = column.SortDirection == ListSortDirection.Descending
                ? DataSortDirection.Descending
                : DataSortDirection.Ascending;

            column.InvalidateProperty(DataGridColumn.SortDirectionProperty);

            // A new value triggers OnSortColumnChanged, which clears every arrow and re-marks this
            // column. Clicking the same model again leaves the value unchanged, the callback does
            // not run, and the column keeps the direction set above.
            SortColumn = dataColumn;
        }

        /// <summary>
        /// Order: create the column, map model to column and to its group, add it to Columns,
        /// listen to the model, then apply the model's visibility at once so a hidden model's
        /// column starts collapsed.
        /// </summary>
        protected virtual DataGridColumn OnAddColumn(IDataColumn dataColumn, IGroupedDataColumn parentGroupedDataColumn)
        {
            var dataGridColumn = OnCreateDataGridColumn(dataColumn, parentGroupedDataColumn);
            // A derived override that returns null throws here, before the model is entered into
            // the maps below.
            ArgumentValidator.ThrowIfNull(dataGridColumn, "dataGridColumn");

            dataColumnsDataGridColumns.AddOrUpdate(dataColumn, dataGridColumn);
            if (parentGroupedDataColumn != null)
            {
                groupedDataColumnsByDataColumns.Add(dataColumn, parentGroupedDataColumn);
            }
            Columns.Add(dataGridColumn);

            RegisterDataColumnEvents(dataColumn);

            UpdateColumnVisibility(dataColumn.Flatten());

            return dataGridColumn;
        }

        /// <summary>
        /// The base version makes a text column whose header is a DataColumnHeaderItem bound to the
        /// model and its group.
        /// </summary>
        protected virtual DataGridColumn OnCreateDataGridColumn(IDataColumn dataColumn,
            IGroupedDataColumn parentGroupedDataColumn)
        {                     
            var headerItem = new DataColumnHeaderItem(parentGroupedDataColumn, dataColumn);
            headerItems.Add(headerItem);

            headerItem.PropertyChanged += OnHeaderItemPropertyChanged;
            // Binds through the row item's indexer keyed by the model Id; for Id "Price" the path
            // is "[Price]".
            var dataGridColumn = new DataGridTextColumn
            {
                Binding = new Binding($"[{dataColumn.Id}]"),
                Header = headerItem,               
            };

            if (dataColumn.ColumnCellStyle != null)
            {
                // ColumnCellStyle is used as a resource key; FindResource throws if no resource
                // matches it.
                dataGridColumn.CellStyle = (Style)FindResource(dataColumn.ColumnCellStyle);
            }

            // Dictionary Add throws if the same model gets a second column before ResetColumns
            // clears these maps.
            dataColumnsHeaderItems.Add(dataColumn, headerItem);
            dataGridColumnsHeaderItems.Add(headerItem, dataGridColumn);

            // A Width of 0 leaves the grid's default width; any other value becomes a pixel
            // DataGridLength.
            if(dataColumn.Width != 0)
            {
                dataGridColumn.Width = dataColumn.Width;
            }

            return dataGridColumn;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if(e.Property.Name == ItemsSourceProperty.Name)
            {
                ItemsSourceChanged?.Invoke(this, EventArgs.Empty);
            }

            base.OnPropertyChanged(e);
        }

        private void OnHeaderItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!(sender is DataColumnHeaderItem headerItem))
            {
                return;
            }

            // Only DisplayIndex is forwarded; it is set on header items when a group is moved in
            // OnColumnReordered.
            if(e.PropertyName == nameof(headerItem.DisplayIndex))
            {
                var dataGridColumn = dataGridColumnsHeaderItems[headerItem];
                dataGridColumn.DisplayIndex = headerItem.DisplayIndex;
            }
        }

        /// <summary>
        /// Hook for derived grids; the base rebuilds all columns.
        /// </summary>
        protected virtual void OnColumnsSourceChanged()
        {
            InitializeColumns();
        }

        /// <summary>
        /// Returns null for an ungrouped model or one this grid has not added.
        /// </summary>
        protected IGroupedDataColumn RetrieveGroupedDataColumn(IDataColumn dataColumn)
        {
            groupedDataColumnsByDataColumns.TryGetValue(dataColumn, out var result);
            return result;
        }

        /// <summary>
        /// Returns null for a grid column this grid did not create from a model.
        /// </summary>
        protected IDataColumn RetrieveDataColumn(DataGridColumn dataGridColumn)
        {
            dataColumnsDataGridColumns.TryGetValueReverse(dataGridColumn, out var dataColumn);
            return dataColumn;
        }

        private static void DataGridColumnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ColumnAwareDataGrid dataGrid))
            {
                return;
            }

            dataGrid.OnColumnsSourceChanged();
            dataGrid.ColumnOrderChanged?.Invoke(dataGrid, EventArgs.Empty);
        }

        private static void DataGridSyncDisplayIndicesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ColumnAwareDataGrid dataGrid))
            {
                return;
            }

            dataGrid.OnDisplayIndicesChanged();
        }

        private void OnDisplayIndicesChanged()
        {
            if (!SyncDisplayIndices)
            {
                return;
            }

            if (SyncDisplayIndices)
            {
                ColumnDisplayIndexChanged += OnColumnDisplayIndexChanged;
            }
            else
            {
                ColumnDisplayIndexChanged -= OnColumnDisplayIndexChanged;
            }
        }

        /// <summary>
        /// Runs for every display index change, whether from a drag or from code, and stores it on
        /// the model so ColumnOrder can restore the order on the next rebuild.
        /// </summary>
        private void OnColumnDisplayIndexChanged(object sender, DataGridColumnEventArgs e)
        {
            if (dataColumnsDataGridColumns.TryGetValueReverse(e.Column, out var dataColumn))
            {
                dataColumn.DisplayIndex = e.Column.DisplayIndex;
            }
        }

        /// <summary>
        /// Fixed columns hold the first fixedColumnCount display indices; with a count of 2,
        /// indices 0 and 1 are fixed.
        /// </summary>
        private bool IsFixedColumn(DataGridColumn column)
        {
            return column.DisplayIndex < fixedColumnCount;
        }

        /// <summary>
        /// Only IsVisible and Width are acted on; other property changes of the model are ignored
        /// here.
        /// </summary>
        private void DataColumnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(!(sender is IDataColumn dataColumn))
            {
                return;
            }

            if(e.PropertyName == nameof(dataColumn.IsVisible))
            {
                UpdateColumnVisibility(dataColumn.Flatten());
            }
            else if(e.PropertyName == nameof(dataColumn.Width))
            {
                UpdateColumnWidth(dataColumn);
            }
        }

        private void UpdateColumnWidth(IDataColumn dataColumn)
        {
            if (dataColumnsDataGridColumns.TryGetValue(dataColumn, out var dataGridColumn))
            {
                dataGridColumn.Width = new DataGridLength(dataColumn.Width);
            }
        }

        /// <summary>
        /// A drag that starts on a fixed column is cancelled before it begins; a column dropped
        /// into the fixed area is handled in OnColumnReordered.
        /// </summary>
        private void OnColumnReordering(object sender, DataGridColumnReorderingEventArgs e)
        {
            if(e.Column.DisplayIndex < fixedColumnCount)
            {
                e.Cancel = true;
                reorderingColumnIndex = -1;
                return;
            }

            reorderingColumnIndex = e.Column.DisplayIndex;
        }

        // Called whenever the user reorders a DataGrid column at runtime.
        private void OnColumnReordered(object sender, DataGridColumnEventArgs e)
        {
            if (reorderingGroup)
            {
                return;
            }

            var reorderedColumn = e.Column;
            // A non-fixed column dropped into the fixed area is put back: with two fixed columns,
            // a column dragged from 4 to 1 returns to 4.
            if (IsFixedColumn(reorderedColumn))
            {
                reorderedColumn.DisplayIndex = reorderingColumnIndex;
                reorderingColumnIndex = -1;
                return;
            }

            if (IsDisectingGroup(e.Column)) // Don't allow reordering that isolates/disects a group.
            {
                // The guard is raised while the column is put back, so the resulting change is not
                // processed as a new move.
                reorderingGroup = true;
                reorderedColumn.DisplayIndex = reorderingColumnIndex;
                reorderingColumnIndex = -1;
                reorderingGroup = false;
                return;
            }

            // A grouped column that moved to a valid place pulls its siblings with it.
            var groupDataColumn = GetGroupDataColumn(reorderedColumn);
            if (groupDataColumn != null)
            {
                var newInsertPosition = reorderedColumn.DisplayIndex;
                // The siblings are all set to the drop index, each placement shifting the earlier
                // ones. Moving right, the forward loop leaves the group ending at the drop index:
                // X,A,B,Y with A dropped at 3 gives X,Y,A,B. Moving left, the reverse loop leaves
                // it starting there: X,Y,A,B with A dropped at 0 gives A,B,X,Y.
                var moveLeft = newInsertPosition < reorderingColumnIndex;

                reorderingGroup = true;
                if (!moveLeft)
                {
                    foreach(var column in groupDataColumn.Columns)
                    {
                        var columnHeader = dataColumnsHeaderItems[column];
                        columnHeader.DisplayIndex = newInsertPosition;
                    }
                }
                else
                {
                    for(var index = groupDataColumn.Columns.Count - 1; index >= 0; index--)
                    {
                        var column = groupDataColumn.Columns[index];
                        var columnHeader = dataColumnsHeaderItems[column];
                        columnHeader.DisplayIndex = newInsertPosition;
                    }
                }
                
                reorderingGroup = false;

                // Runs a layout pass so the new positions are applied before listeners get
                // ColumnOrderChanged.
                UpdateLayout();
            }

            this.ColumnOrderChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnLayoutUpdated(object sender, EventArgs e)
        {
            if(SyncColumnWidths)
            {
                SyncColumnWidthsToModels();
            }
        }

        /// <summary>
        /// Hidden models keep their last width. If a model raises PropertyChanged for Width,
        /// UpdateColumnWidth then writes that ActualWidth back as a fixed pixel width.
        /// </summary>
        private void SyncColumnWidthsToModels()
        {
            foreach (var pair in dataColumnsDataGridColumns.Pairs)
            {
                var dataColumn = pair.Key;
                var dataGridColumn = pair.Value;
                if (dataColumn.IsVisible)
                {
                    dataColumn.Width = dataGridColumn.ActualWidth;
                }
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Only here to ensure columns can be re-added to grid when combining with a TabControl.
            if (Columns == null || Columns.Count == 0)
            {
                InitializeColumns();
            }
        }

        /// <summary>
        /// Models and extra added columns are kept, so Loaded can rebuild the same columns later.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            ResetColumns();
        }

        /// <summary>
        /// Checks the dropped column against its neighbours by display index. It returns true when
        /// a neighbour belongs to the dropped column's own group, so reordering within a group is
        /// undone. It also returns true when both neighbours share a group, so a column dropped
        /// inside another group is put back.
        /// </summary>
        private bool IsDisectingGroup(DataGridColumn dataGridColumn)
        {
            if (Columns.Count == 0)
            {
                return false;
            }

            var nextDisplayIndex = dataGridColumn.DisplayIndex + 1;
            var previousDisplayIndex = dataGridColumn.DisplayIndex - 1;
            // Check next display index.
            var nextDataGridColumn = Columns.SingleOrDefault(column => column.DisplayIndex == nextDisplayIndex);
            // Check matching column index in 'view' order - the columns collection may be laid
            // out differently from display ordering for some reason (e.g. a call to DataGridColumn::Display
            // index changes the order of the Columns collection but not the order the columns are displayed.)
            if (nextDataGridColumn != null && nextDataGridColumn.Visibility != Visibility.Visible)
            {
                // A hidden right neighbour is replaced by a visible column further right, so
                // collapsed sub-columns do not hide the group boundary.
                nextDataGridColumn = Columns.FirstOrDefault(column => column.DisplayIndex > nextDisplayIndex 
                    && column.Visibility == Visibility.Visible);
            }

            // Display indices are unique, so there is at most one match; it is null at the left
            // edge.
            var previousDataGridColumn = Columns.SingleOrDefault(column => column.DisplayIndex == previousDisplayIndex);

            var previousDataColumnGroup = GetGroupDataColumn(previousDataGridColumn);
            var nextDataColumnGroup = GetGroupDataColumn(nextDataGridColumn);
            var currentDataColumnGroup = GetGroupDataColumn(dataGridColumn);

            // Ignore if column has same parent group as either of the surrounding columns.
            if (previousDataColumnGroup != null && previousDataColumnGroup == currentDataColumnGroup)
            {
                return true;
            }
            if (nextDataColumnGroup != null && nextDataColumnGroup == currentDataColumnGroup)
            {
                return true;
            }

            // A column without a group, or from another group, dropped between two members of the
            // same group, e.g. between A and B of [A,B], would split that group.
            return (previousDataColumnGroup != null && nextDataColumnGroup != null
                && (previousDataColumnGroup == nextDataColumnGroup));
        }

        /// <summary>
        /// Null-safe: a null column or an ungrouped model both yield null.
        /// </summary>
        private IGroupedDataColumn GetGroupDataColumn(DataGridColumn dataGridColumn)
        {
            if (dataGridColumn == null)
            {
                return null;
            }

            var column = RetrieveDataColumn(dataGridColumn);
            var groupColumn = RetrieveGroupedDataColumn(column);

            return groupColumn;
        }

        private void OnSortColumnChanged()
        {
            foreach (var dataGridColumn in dataGridColumnsHeaderItems.Values)
            {
                dataGridColumn.SortDirection = null;
            }

            // If SortColumn is null or has no grid column here, every arrow stays cleared.
            if (SortColumn == null || !dataColumnsDataGridColumns.TryGetValue(SortColumn, out var dataGridColumnToMark))
            {
                return;
            }

            // Any model direction other than Descending, including NotSorted, shows as Ascending.
            dataGridColumnToMark.SortDirection = SortColumn.SortDirection == DataSortDirection.Descending
                ? ListSortDirection.Descending
                : ListSortDirection.Ascending;
        }

        private void InitializeColumns()
        {
            ResetColumns();

            // Columns added through AddColumn follow the source's columns, so the fixed columns
            // keep the first display indices.
            var columns = ColumnsSource == null ? addedDataColumns : ColumnOrder.Concat(addedDataColumns);

            // Due to how data columns are added to the grid, the row values need to be updated
            // as soon as a column is added. This requires that the row items already have
            // values relating to those columns, leading to the ColumnValuesInserted approach
            // in the BaselineDataGrid
            foreach (var column in columns)
            {
                // Source models pass AddColumn's check without being recorded as extra columns, so
                // a rebuild never lists them twice.
                AddColumn(column);
            }
        }

        /// <summary>
        /// Needs ColumnsSource set, since both branches read it; InitializeColumns uses it only
        /// then. As a side effect it sets fixedColumnCount.
        /// </summary>
        public IEnumerable<IDataColumn> ColumnOrder
        {
            get
            {
                // The check looks into the sub-columns of grouped models, while the sort below
                // uses each top-level model's own DisplayIndex.
                if (AreAnyColumnsReordered() || FixedColumnIds != null)
                {
                    // Models with an index come first in ascending order, then those at -1 in
                    // source order; A(-1), B(2), C(0) gives C, B, A.
                    var orderedColumns = new[] { ColumnsSource.Where(column => column.DisplayIndex != -1)
                                                              .OrderBy(column => column.DisplayIndex),
                                                 ColumnsSource.Where(column => column.DisplayIndex == -1) }
                        .SelectMany(x => x)
                        .ToList();

                    var fixedColumnInsertPosition = 0;
                    if (FixedColumnIds != null)
                    {
                        // Each id found moves to the next front slot, in FixedColumnIds order;
                        // unmatched ids are skipped and not counted. Ids "b","zz","a" on C,B,A
                        // give B,A,C with a count of 2.
                        foreach (var fixedColumnId in FixedColumnIds)
                        {
                            var column = orderedColumns.FirstOrDefault(c =>
                                string.Equals(c.Id, fixedColumnId, StringComparison.OrdinalIgnoreCase));
                            if (column != null)
                            {
                                orderedColumns.Remove(column);
                                orderedColumns.Insert(fixedColumnInsertPosition++, column);
                            }
                        }
                    }

                    // Counts models, not grid columns: a fixed grouped model adds one here, though
                    // it yields a grid column per sub-column.
                    fixedColumnCount = fixedColumnInsertPosition;

                    return orderedColumns;
                }

                // When no model has a display index and no fixed ids are set, the source order is
                // kept and there are no fixed columns.
                fixedColumnCount = 0;
                return ColumnsSource;
            }
        }

        /// <summary>
        /// Stops at the first model, or first sub-column of a group, whose DisplayIndex is not -1.
        /// </summary>
        private bool AreAnyColumnsReordered()
        {
            bool anyColumnsReordered = false;
            foreach (var column in ColumnsSource)
            {
                if (column is IGroupedDataColumn groupedDataColumn)
                {
                    foreach (var nestedColumn in groupedDataColumn.Columns)
                    {
                        if (nestedColumn.DisplayIndex != -1)
                        {
                            anyColumnsReordered = true;
                            break;
                        }
                    }
                }
                else
                {
                    if (column.DisplayIndex != -1)
                        anyColumnsReordered = true;
                }

                if (anyColumnsReordered == true)
                    break;
            }

            return anyColumnsReordered;
        }

        /// <summary>
        /// Models are unsubscribed before the maps are cleared, because the map keys are the only
        /// list of them; header items are disposed to end their throttled subscriptions. The extra
        /// added columns and SortColumn are left as they are.
        /// </summary>
        private void ResetColumns()
        {
            foreach (var dataColumn in dataColumnsDataGridColumns.Keys)
            {
                UnregisterDataColumnEvents(dataColumn);
            }

            Columns.Clear();

            foreach(var headerItem in headerItems)
            {
                headerItem.PropertyChanged -= OnHeaderItemPropertyChanged;
                headerItem.Dispose();
            }
            headerItems.Clear();

            dataColumnsDataGridColumns.Clear();
            dataColumnsHeaderItems.Clear();
            dataGridColumnsHeaderItems.Clear();
            groupedDataColumnsByDataColumns.Clear();
        }

        /// <summary>
        /// Models without a grid column of their own, such as a group, are skipped.
        /// </summary>
        private void UpdateColumnVisibility(IEnumerable<IDataColumn> dataColumns)
        {
            foreach (var dataColumn in dataColumns)
            {
                if (dataColumnsDataGridColumns.TryGetValue(dataColumn, out var dataGridColumn))
                {
                    dataGridColumn.Visibility = dataColumn.IsVisible
                        ? Visibility.Visible
                        : Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Subscribed once per OnAddColumn and removed only in ResetColumns.
        /// </summary>
        private void RegisterDataColumnEvents(IDataColumn dataColumn)
        {
            dataColumn.PropertyChanged += DataColumnPropertyChanged;
        }

        private void UnregisterDataColumnEvents(IDataColumn dataColumn)
        {
            dataColumn.PropertyChanged -= DataColumnPropertyChanged;
        }

        private static void DataGridSortColumnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ColumnAwareDataGrid dataGrid))
            {
                return;
            }

            dataGrid.OnSortColumnChanged();
        }

        private static void FixedColumnIdsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ColumnAwareDataGrid dataGrid))
            {
                return;
            }

            dataGrid.FixedColumnIdsChanged();
        }

        private void FixedColumnIdsChanged()
        {
            InitializeColumns();
        }
 
        /// <summary>Exposes the <see cref="BeginUpdateSelectedItems"/> method.</summary>
        public void BeginUpdateSelectedItems()
        {
            base.BeginUpdateSelectedItems();
        }

        /// <summary>Exposes the <see cref="EndUpdateSelectedItems"/> method.</summary>
        public void EndUpdateSelectedItems()
        {
            base.EndUpdateSelectedItems();
        }
    }
}
