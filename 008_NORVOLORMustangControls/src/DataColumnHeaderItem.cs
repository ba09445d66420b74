/*
 * Header content for one grid column: a sub-title and tooltip from its model and, for a grouped
 * column, the group title and flags telling whether this column is the first, last or only visible
 * member, for a header template to bind to. Changes to the group and to the model reach it through
 * observables throttled to 100 ms, and it re-raises change notifications for the derived
 * properties. Dispose ends both subscriptions. The grid sets DisplayIndex when moving a group and
 * copies it onto the real column.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using NORVOLOR.Mustang.Common;
using NORVOLOR.Mustang.ReactiveExtensions;

namespace NORVOLOR.Mustang.Controls
{
    public sealed class DataColumnHeaderItem : NotificationBase, IDisposable
    {
        private readonly IGroupedDataColumn groupedDataColumn;

        private IDisposable groupedDataColumnSubscription;
        private IDisposable dataColumnSubscription;
        private int displayIndex;

        public DataColumnHeaderItem(IGroupedDataColumn groupedDataColumn, IDataColumn dataColumn)
        {
            this.groupedDataColumn = groupedDataColumn;
            DataColumn = dataColumn;

            if (this.groupedDataColumn != null)
            {
                // Only grouped columns listen to the group; FromEvent adapts ColumnPropertyChanged
                // so the handler receives just the EventArgs.
                groupedDataColumnSubscription = Observable.FromEvent<EventHandler<EventArgs>, EventArgs>(
                                                              handler => (sender, args) => handler(args),
                                                              eh => this.groupedDataColumn.ColumnPropertyChanged += eh,
                                                              eh => this.groupedDataColumn.ColumnPropertyChanged -= eh)
                                                          .ThrottleResponsive(TimeSpan.FromMilliseconds(100))
                                                          .Subscribe(OnGroupedDataColumnPropertyChanged);
            }

            // Any property change of the model re-raises SubTitle and ToolTip, whatever property
            // changed.
            dataColumnSubscription = ObservableExt.FromPropertyChanged(DataColumn)
                                                  .ThrottleResponsive(TimeSpan.FromMilliseconds(100))
                                                  .Subscribe(OnDataColumnPropertyChanged);
        }

        public string Title => groupedDataColumn?.Title;

        public string SubTitle => DataColumn.Title;

        public string ToolTip => DataColumn.ToolTip;

        public bool IsGroupHeader => groupedDataColumn != null;

        /// <summary>
        /// For group [A hidden, B, C], B is first and C last; if only B is visible, B is the only
        /// member and neither first nor last.
        /// </summary>
        public bool IsFirstColumnOfGroupHeader => IsGroupHeader
                                                  && groupedDataColumn.Columns.FirstOrDefault(column => column.IsVisible) == DataColumn
                                                  && !IsOnlyColumnOfGroupHeader;

        public bool IsLastColumnOfGroupHeader => IsGroupHeader
                                                 && groupedDataColumn.Columns.LastOrDefault(column => column.IsVisible) == DataColumn
                                                 && !IsOnlyColumnOfGroupHeader;

        public bool IsOnlyColumnOfGroupHeader => IsGroupHeader && groupedDataColumn.Columns.Count(column => column.IsVisible) == 1 && DataColumn.IsVisible;

        public IDataColumn DataColumn { get; }

        /// <summary>
        /// Starts at 0 and notifies only when the value differs from the one last stored here, not
        /// from the grid column's current position.
        /// </summary>
        public int DisplayIndex
        {
            get => displayIndex;
                set
                {
                    if(displayIndex != value)
                    {
                        displayIndex = value;
                        RaisePropertyChanged(nameof(DisplayIndex));
                    }
                }
            }

        /// <summary>
        /// Safe to call twice: each subscription is disposed once and then set to null.
        /// </summary>
        public void Dispose()
        {
            if(groupedDataColumnSubscription != null)
            {
                groupedDataColumnSubscription.Dispose();
                groupedDataColumnSubscription = null;
            }

            if(dataColumnSubscription != null)
            {
                dataColumnSubscription.Dispose();
                dataColumnSubscription = null;
            }
        }

        private void OnGroupedDataColumnPropertyChanged(EventArgs e)
        {
            RaisePropertyChanged(nameof(Title));
            RaisePropertyChanged(nameof(IsGroupHeader));
            RaisePropertyChanged(nameof(IsFirstColumnOfGroupHeader));
            RaisePropertyChanged(nameof(IsLastColumnOfGroupHeader));
            RaisePropertyChanged(nameof(IsOnlyColumnOfGroupHeader));
        }

        private void OnDataColumnPropertyChanged(EventArgs e)
        {
            RaisePropertyChanged(nameof(SubTitle));
            RaisePropertyChanged(nameof(ToolTip));            
        }
    }
}
