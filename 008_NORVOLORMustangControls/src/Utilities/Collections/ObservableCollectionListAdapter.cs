using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using NORVOLOR.Common.Extensions;

namespace NORVOLOR.Mustang.Controls.Utilities.Collections
{
    /// <summary>
    /// Updates an IList target to mirror an observable collection sources changes.
    /// </summary>
    public class ObservableCollectionListAdapter<T>
        where T : class
    {
        #region Collection

        /// <summary>
        /// The observable collection whos contents are mirrored.
        /// </summary>
        private IEnumerable collection;
        /// <summary>
        /// The observable collection whos contents are mirrored.
        /// </summary>
        public IEnumerable Collection
        {
            get { return collection; }
            set
            {
                // The handler is detached from the old source before it is attached to the new
                // one, so assigning the same collection again does not subscribe twice.
                var oldCollection = collection;
                var oldEvents = oldCollection as INotifyCollectionChanged;
                var newEvents = value as INotifyCollectionChanged;
                collection = value;

                if (oldEvents != null)
                {
                    oldEvents.CollectionChanged -= OnCollectionChanged;
                }

                // Only a null source clears the target. A new non-null source leaves existing
                // target items in place; call Populate to copy its contents.
                if (value == null && TargetList != null)
                {
                    TargetList.Clear();
                }

                if (newEvents != null)
                {
                    newEvents.CollectionChanged += OnCollectionChanged;
                }
            }
        }

        #endregion

        #region TargetList

        /// <summary>
        /// The list that is kept in sync with the source collection.
        /// </summary>
        public IList TargetList { get; set; }

        #endregion

        #region Event Handling

        /// <summary>
        /// Respond to the collection changing.
        /// </summary>
        public void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Without a TargetList, changes are dropped, not queued. Move actions reach no branch
            // and leave the target unchanged.
            if (TargetList != null)
            {
                // Simply clear any list
                if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    // Reset only clears the target; items still in the source are not copied back.
                    TargetList.Clear();
                    return;
                }

                // Instead of removing and then adding we simply update the existing item, this way we will reduce the
                // amount of free/malloc calls done by keeping an instance alive
                if (e.Action == NotifyCollectionChangedAction.Replace)
                {
                    // OldItems and NewItems are paired by position. If an old item is missing from
                    // the target, the Remove does nothing and the new item is appended at the end.
                    for (var i = 0; i < e.OldItems.Count; i++)
                    {
                        var oldItem = e.OldItems[i] as T;
                        var newItem = e.NewItems[i] as T;

                        var oldIndex = TargetList.IndexOf(oldItem);
                        if (oldIndex != -1)
                        {
                            TargetList[oldIndex] = newItem;
                        }
                        else
                        {
                            TargetList.Remove(oldItem);
                            TargetList.Add(newItem);
                        }
                    }

                    return;
                }

                // Items are removed by equality, not by index. When the target holds duplicates,
                // only the first matching entry is removed.
                if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems != null)
                {
                    foreach (T oldItem in e.OldItems)
                    {
                        TargetList.Remove(oldItem);
                    }
                    return;
                }

                if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems != null)
                {
                    var offset = e.NewStartingIndex;
                    // A negative starting index means the source gave no position, so the first
                    // new item's position in the source is used instead.
                    if (offset < 0)
                    {
                        offset = Collection.IndexOf(e.NewItems[0]);
                    }

                    // The insert point comes from the preceding source item's place in the target,
                    // which keeps order even when the target holds other items. If that item is
                    // missing, the source index is used unchanged.
                    if (offset != 0)
                    {
                        var prev = Collection.FastElementAt<T>(offset - 1);
                        var index = TargetList.IndexOf(prev);
                        if (index != -1)
                            offset = index + 1;
                    }
                    else if (Collection.FastCount() > 1)
                    {
                        // At the front, the anchor is the source item at position 1. If the target
                        // lacks it, insertion starts at 0.
                        var next = Collection.FastElementAt<T>(offset + 1);
                        var index = TargetList.IndexOf(next);
                        if (index == -1)
                            offset = 0;
                        else
                            offset = index;
                    }

                    // OfType drops nulls and items that are not T, so they never reach the target.
                    e.NewItems.OfType<T>().ForEachWithIndex((item, index) => TargetList.Insert(offset + index, item));
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Resets the target list to the correct state using the current source collection. This can be useful 
        /// when setting the target list for the first time on a adapter that already have a collection assigned.
        /// </summary>
        public void Populate()
        {
            // This appends without clearing first, so calling it on a filled target adds the items
            // again. It clears only when Collection is null.
            if (TargetList != null)
            {
                if (Collection != null)
                {
                    foreach (T obj in Collection)
                    {
                        TargetList.Add(obj);
                    }
                }
                else
                {
                    TargetList.Clear();
                }
            }
        }

        /// <summary>
        /// Clears the target list by removing the items in the source collection from the target list
        /// </summary>
        public void ClearItems()
        {
            // Collection and TargetList must both be set. Only items present in the source are
            // removed; other target entries stay.
            foreach (T obj in Collection)
            {
                TargetList.Remove(obj);
            }
        }
        #endregion
    }
}
