namespace NORVOLOR.Mustang.Controls.ListViewDragDropManager
{
    /// <summary>
    /// Represents information about the grided cell, such as a column index, a row index and its contents.
    /// </summary>
    public class CellInfo
    {
        #region Fields

        /// <summary>
        /// Both indices start at -1, meaning not determined; a lookup leaves -1 wherever it cannot
        /// find a position.
        /// </summary>
        private int columnIndex = -1;
        private int rowIndex = -1;
        private object content;

        #endregion Fields



        #region Properties

        /// <summary>
        /// Gets the column index of this grided cell within a list view.
        /// </summary>
        public int ColumnIndex
        {
            get { return columnIndex; }
            // Setters are internal, so only this assembly fills in a CellInfo.
            internal set { columnIndex = value; }
        }


        /// <summary>
        /// Gets the row index of this grided cell within a list view.
        /// </summary>
        public int RowIndex
        {
            get { return rowIndex; }
            internal set { rowIndex = value; }
        }


        /// <summary>
        /// Can store a string, some linked object or a cell instance.
        /// </summary>
        public object Content
        {
            get { return content; }
            internal set { content = value; }
        }

        #endregion Properties
    }
}
