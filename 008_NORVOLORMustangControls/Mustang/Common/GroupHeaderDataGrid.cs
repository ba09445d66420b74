using System.Windows;
using System.Windows.Controls;

namespace NORVOLOR.Mustang.Common
{
    /// <summary>
    /// The header row of group titles above a grouping data grid; it shows columns only.
    /// </summary>
    public class GroupHeaderDataGrid : DataGrid
    {
        /// <summary>Initializes the grid without rows.</summary>
        public GroupHeaderDataGrid()
        {
            CanUserAddRows = false;
            CanUserReorderColumns = false;
            CanUserSortColumns = false;
            IsReadOnly = true;
            HeadersVisibility = DataGridHeadersVisibility.Column;
        }
    }
}
