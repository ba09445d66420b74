using System.Collections.ObjectModel;
using System.Windows;


namespace NORVOLOR.Mustang.Controls.ListViewDragDropManager
{
    /// <summary>
    /// A class that provides details to the event listener
    /// </summary>
    /// <typeparam name="T">An object type inherited from the ItemSource.</typeparam>
    /// <remarks>No ItemSource type information given in arguments, thus allowing any listener
    /// to establish a connection to the specific ItemsSource that supports any arbitrary type.</remarks>
    public class ProcessDropEventArgs<T> : System.EventArgs where T : class
    {
        #region Fields

        /// <summary>
        /// Everything except Effects is fixed at construction and read-only to subscribers.
        /// </summary>
        private readonly ObservableCollection<T> itemsSource;
        private readonly T dataItem;
        private readonly int oldIndex;
        private readonly int newIndex;
        private readonly DragDropEffects allowedEffects;
        /// <summary>
        /// Starts as the enum's default until a subscriber sets it.
        /// </summary>
        private DragDropEffects effects;

        #endregion Fields



        #region Ctors

        /// <summary>
        /// Initializes a new instance of the ProcessDropEventArgs class.
        /// </summary>
        /// <param name="itemsSource">The ItemsSource in which a given item has been dragged.</param>
        /// <param name="dataItem">the data item.</param>
        /// <param name="oldIndex">The index of a given item at the start of a drag-and-drop gesture.</param>
        /// <param name="newIndex">The index of a given item at the end of a successful drag-and-drop gesture.</param>
        /// <param name="allowedEffects">A bitwise combination of the DragDropEffects values that specifies the drag operations that the originator of the drag event allows.</param>
        internal ProcessDropEventArgs(ObservableCollection<T> itemsSource, T dataItem, int oldIndex,
            int newIndex, DragDropEffects allowedEffects)
        {
            // Arguments are stored as given, without checks, so null values or out-of-range
            // indices reach subscribers unchanged.
            this.itemsSource = itemsSource;
            this.dataItem = dataItem;
            this.oldIndex = oldIndex;
            this.newIndex = newIndex;
            this.allowedEffects = allowedEffects;
        }

        #endregion Ctors



        #region Props

        /// <summary>
        /// The ItemsSource in which a given item has been dragged.
        /// </summary>
        public ObservableCollection<T> ItemsSource
        {
            get { return itemsSource; }
        }

        /// <summary>
        /// A data item that has been subject to drag/drop operations.
        /// </summary>
        public T DataItem
        {
            get { return dataItem; }
        }

        /// <summary>
        /// The index of a given item at the start of a drag-and-drop gesture.
        /// </summary>
        public int OldIndex
        {
            get { return oldIndex; }
        }

        /// <summary>
        /// The index of a given item at the end of a successful drag-and-drop gesture.
        /// </summary>
        public int NewIndex
        {
            get { return newIndex; }
        }

        /// <summary>
        /// The drag operations that the originator of the drag event allows.
        /// </summary>
        public DragDropEffects AllowedEffects
        {
            // Describes what the drag source allows; Effects is the value subscribers set.
            get { return allowedEffects; }
        }

        /// <summary>
        /// The drag operations to be carried out by the originator of the drag event.
        /// Subscribers could override the default values set for the Effect property in this.
        /// </summary>
        public DragDropEffects Effects
        {
            get { return effects; }
            // Any combination is accepted here, including values outside AllowedEffects.
            set { effects = value; }
        }

        #endregion Props
    }
}
