namespace NORVOLOR.Mustang.Controls.ListViewDragDropManager
{
    /// <summary>
    /// Decorator to hold an instance of any type used for the ListView item source.
    /// </summary>
    /// <typeparam name="TItemType">The type of value to store.</typeparam>
    internal class ItemTypeWrapper<TItemType>
    {
        #region Properties

        /// <summary>
        /// Returns an item inherited from a certain type.
        /// </summary>
        public TItemType Item
        {
            get;
            // The private setter fixes the item at construction.
            private set;
        }

        #endregion Properties



        #region Ctors

        /// <summary>
        /// Initializes a new instance of the ItemTypeWrapper generic class.
        /// </summary>
        /// <param name="item">An item inherited from a certain type.</param>
        public ItemTypeWrapper(TItemType item)
        {
            // A null item is stored as is.
            Item = item;
        }
        #endregion Ctors
    }
}
