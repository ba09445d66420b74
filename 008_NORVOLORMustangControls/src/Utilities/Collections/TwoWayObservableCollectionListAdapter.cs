using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using NORVOLOR.Common.Extensions;

namespace NORVOLOR.Mustang.Controls.Utilities.Collections
{
    /// <summary>
    /// This class is meant to allow two way binding between a primary collection and a secondary collection. One usage of this class would be to allow
    /// for the order in which items are presented in one collection (Collection) to be different than the order of items in a collection that is bound
    /// to a control (Collection2).
    /// </summary>
    public class TwoWayObservableCollectionListAdapter<T> where T : class
    {
        /// <summary>
        /// Items are matched between the two lists by IndexOf, so an item present twice in either
        /// list can be mirrored against the wrong entry.
        /// </summary>
        private IList collection;
        private IList collection2;
        /// <summary>
        /// These two flags stop an echo: while one list's change is being copied into the other,
        /// the other's handler skips, so a change is never bounced back.
        /// </summary>
        private bool respondingCollection2Change;
        private bool respondingCollectionChange;

        /// <summary>
        /// This collection is the one considered to be the primary collection and controls the order of things in
        /// Collection2.
        /// </summary>
        public IList Collection
        {
            get { return collection; }
            set
            {
                // The old list is captured before the field is overwritten so its handler can
                // still be detached afterwards.
                var oldCollection = collection as INotifyCollectionChanged;
                var newCollection = value as INotifyCollectionChanged;
                collection = value;

                if (oldCollection != null)
                {
                    oldCollection.CollectionChanged -= OnCollectionChanged;
                }

                // Clearing the secondary when the primary is set to null runs after the old
                // primary is detached, so the clear is not mirrored back into the old list.
                if (value == null && Collection2 != null)
                {
                    Collection2.Clear();
                }

                if (newCollection != null)
                {
                    newCollection.CollectionChanged += OnCollectionChanged;
                }
            }
        }

        /// <summary>
        /// This collection is the secondary collection. Its order is controlled by the primary collection (Collection).
        /// </summary>
        public IList Collection2
        {
            get { return collection2; }
            set
            {
                var oldCollection = collection2 as INotifyCollectionChanged;
                var newCollection = value as INotifyCollectionChanged;
                collection2 = value;

                if (oldCollection != null)
                {
                    oldCollection.CollectionChanged -= OnCollection2Changed;
                }

                // The primary is cleared while the old secondary is already detached, so the clear
                // is not mirrored into it.
                if (value == null && Collection != null)
                {
                    Collection.Clear();
                }

                if (newCollection != null)
                {
                    newCollection.CollectionChanged += OnCollection2Changed;
                }
            }
        }

        /// <summary>
        /// This method is used to respond to changes to the Collection property, a.k.a.
        /// the primary collection.
        /// </summary>
        /// <param name="sender">Not used at this time.</param>
        /// <param name="e">Provides the details about what happened to the primary collection.</param>
        public void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // This skips when the change came from mirroring Collection2, which keeps the two
            // lists from feeding each other in a loop.
            if (!respondingCollection2Change)
            {
                respondingCollectionChange = true;

                if (Collection2 != null)
                {
                    if (e.Action == NotifyCollectionChangedAction.Reset)
                    {
                        Collection2.Clear();
                    }
                    else if (e.Action == NotifyCollectionChangedAction.Replace)
                    {
                        // OldItems and NewItems are paired by position, so a replace of three
                        // items swaps item 0 for item 0, 1 for 1 and 2 for 2.
                        for (int i = 0; i < e.OldItems.Count; i++)
                        {
                            var oldValue = e.OldItems[i] as T;
                            var newValue = e.NewItems[i] as T;
                            var index = Collection2.IndexOf(oldValue);

                            if (index != -1)
                            {
                                Collection2[index] = newValue;
                            }
                            else
                            {
                                // When the old item is not in the secondary, the new item is
                                // appended at the end, so the secondary's order is not kept for
                                // it.
                                Collection2.Remove(oldValue);
                                Collection2.Add(newValue);
                            }
                        }
                    }
                    else if (e.Action == NotifyCollectionChangedAction.Remove)
                    {
                        if (e.OldItems != null)
                        {
                            foreach (T item in e.OldItems)
                            {
                                Collection2.Remove(item);
                            }
                        }
                    }
                    else if (e.Action == NotifyCollectionChangedAction.Add)
                    {
                        if (e.NewItems != null)
                        {
                            // The starting index is a position in the primary; the steps below
                            // turn it into a position in the secondary, which may have a different
                            // order.
                            var index = e.NewStartingIndex;

                            // Protect against an invalid index. This should only happen if the add operation is being tracked by a different collection but
                            // this collection has not yet been updated. That would be a poor implementation on the other collection but worked around here.
                            if (index < 0)
                            {
                                // A negative index is recovered from the primary's current
                                // position of the first new item.
                                index = Collection.IndexOf(e.NewItems[0]);
                            }

                            // If the item to insert before is 0 then we are inserting items at the very front, otherwise we set
                            // a gets the item and sets about inserting the new items before
                            if(index != 0)
                            {
                                // Get the item before the insert location
                                var itemToInsertBefore = Collection.FastElementAt(index - 1);
                                // Determine what the index of the item is in collection 2
                                var idx = Collection2.IndexOf(itemToInsertBefore);

                                // When the previous neighbour is missing from the secondary, the
                                // primary's index is used as is. For example, inserting at primary
                                // index 3 after an item found at secondary index 5 gives secondary
                                // index 6.
                                if(idx != -1)
                                {
                                    // Insert the new items immediately after that item
                                    index = idx + 1;
                                }
                            }
                            // If the item to insert is at the very front we need to see if there are additional items in the collection
                            // if there are we need to check the item after that so insert we can insert before that item
                            else if (Collection.FastCount() > 1)
                            {
                                // At index 0 the item after the first new item is looked up. This
                                // reads index 1, which is the next old item only when a single
                                // item was added.
                                var itemToInsertBefore = Collection.FastElementAt(index + 1);
                                var idx = Collection2.IndexOf(itemToInsertBefore);

                                if(idx != -1)
                                {
                                    index = idx;
                                }
                                else
                                {
                                    // If the item after the insert location is also not in the collection then the collection is being populated from empty
                                    // in which case there are no items in collection 2 hence nbbothing because we are inserting at the very front
                                    index = 0;
                                }
                            }

                            // New items go in one after another from the computed index, so a
                            // batch keeps its order; only items castable to T are inserted.
                            e.NewItems.OfType<T>().ForEachWithIndex((item, i) =>
                                {
                                    Collection2.Insert(index + i, item);
                                });
                        }
                    }
                }

                // The guard is cleared here because the mirroring ran synchronously, so
                // Collection2's handlers have already run by now.
                respondingCollectionChange = false;
            }
        }

        /// <summary>
        /// This method is used to respond to changes to the Collection2 property, a.k.a.
        /// the secondary collection.
        /// </summary>
        /// <param name="sender">Not used at this time.</param>
        /// <param name="e">Provides the details about what happened to the secondary collection.</param>
        public void OnCollection2Changed(object sender, NotifyCollectionChangedEventArgs e)
        {
            // This mirrors OnCollectionChanged with the roles swapped; it skips when the change
            // came from the primary.
            if(!respondingCollectionChange)
            {
                respondingCollection2Change = true;

                if(Collection != null)
                {
                    if(e.Action == NotifyCollectionChangedAction.Reset)
                    {
                        Collection.Clear();
                    }
                    else if(e.Action == NotifyCollectionChangedAction.Replace)
                    {
                        // Replaced items are paired with new items by position, as in the primary
                        // handler.
                        for(int i = 0; i < e.OldItems.Count; i++)
                        {
                            var oldValue = e.OldItems[i] as T;
                            var newValue = e.NewItems[i] as T;
                            var index = Collection.IndexOf(oldValue);

                            if(index != -1)
                            {
                                Collection[index] = newValue;
                            }
                            else
                            {
                                Collection.Remove(oldValue);
                                Collection.Add(newValue);
                            }
                        }
                    }
                    else if(e.Action == NotifyCollectionChangedAction.Remove)
                    {
                        if(e.OldItems != null)
                        {
                            foreach(T item in e.OldItems)
                            {
                                Collection.Remove(item);
                            }
                        }
                    }
                    else if(e.Action == NotifyCollectionChangedAction.Add)
                    {
                        if(e.NewItems != null)
                        {
                            var index = e.NewStartingIndex;

                            // Protect against an invalid index. This should only happen if the add operation is being tracked by a different collection but
                            // this collection has not yet been updated. That would be a poor implementation on the other collection but worked around here.
                            if(index < 0)
                            {
                                // A negative index is recovered from the secondary's current
                                // position of the first new item.
                                index = Collection2.IndexOf(e.NewItems[0]);
                            }

                            // If the item to insert before is 0 then we are inserting items at the very front, otherwise we set
                            // a gets the item and sets about inserting the new items before
                            if(index != 0)
                            {
                                // Get the item before the insert location
                                var itemToInsertBefore = Collection2.FastElementAt(index - 1);
                                // Determine what the index of the item is in collection 1
                                var idx = Collection.IndexOf(itemToInsertBefore);

                                if(idx != -1)
                                {
                                    // Insert the new items immediately after that item
                                    index = idx + 1;
                                }
                            }
                            // If the item to insert is at the very front we need to see if there are additional items in the collection
                            // if there are we need to check the item after that so insert we can insert before that item
                            else if(Collection2.FastCount() > 1)
                            {
                                // At index 0 the neighbour after the first new item is used to
                                // find the insert point in the primary.
                                var itemToInsertBefore = Collection2.FastElementAt(index + 1);
                                var idx = Collection.IndexOf(itemToInsertBefore);

                                if(idx != -1)
                                {
                                    index = idx;
                                }
                                else
                                {
                                    // If the item after the insert location is also not in the collection then the collection is being populated from empty
                                    // in which case there are no items in collection 1 hence nbbothing because we are inserting at the very front
                                    index = 0;
                                }
                            }

                            // The batch is inserted in order from the computed index.
                            e.NewItems.OfType<T>().ForEachWithIndex((item, i) =>
                                {
                                    Collection.Insert(index + i, item);
                                });
                        }
                    }
                }

                respondingCollection2Change = false;
            }
        }

        /// <summary>
        /// This method does a one-time population copy of items from the primary collection (Collection)
        /// into the secondary collection (Collection2). Use this method when changes are made to the collection filter
        /// property or when controlling collection property.
        /// </summary>
        public void Populate()
        {
            // Setting the guard stops each Add from being mirrored back into the primary by
            // OnCollection2Changed.
            respondingCollectionChange = true;

            if (Collection2 != null)
            {
                // Items are appended without clearing first, so calling this on a secondary that
                // is already filled duplicates entries.
                if (Collection != null)
                {
                    foreach (T item in Collection)
                    {
                        Collection2.Add(item);
                    }
                }
                else
                {
                    Collection2.Clear();
                }
            }

            respondingCollectionChange = false;
        }

        /// <summary>
        /// Each removal from Collection2 raises a change that OnCollection2Changed mirrors, and the
        /// removed item is absent from Collection only if that handler removes it.
        /// </summary>
        public void ClearCollection2Items()
        {
            foreach (T item in Collection.Cast<T>().ToList())
            {
                Collection2.Remove(item);
            }
        }

        /// <summary>
        /// Each removal from Collection raises a change that OnCollectionChanged mirrors back to
        /// Collection2 while this method is still enumerating a copy of Collection2.
        /// </summary>
        public void ClearCollectionItems()
        {
            foreach (T item in Collection2.Cast<T>().ToList())
            {
                Collection.Remove(item);
            }
        }
    }
}
