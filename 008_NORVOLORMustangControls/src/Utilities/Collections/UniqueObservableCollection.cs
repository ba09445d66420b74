/*
 * ObservableCollection that refuses duplicates: an insert or replacement that would hold an item
 * twice throws InvalidOperationException, and Clear removes items one at a time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using NORVOLOR.Mustang.Controls.Properties;

namespace NORVOLOR.Mustang.Controls.Utilities.Collections
{
    public class UniqueObservableCollection<T> : ObservableCollection<T>
    {
        protected override void InsertItem(int index, T item)
        {
            if (!Contains(item))
            {
                base.InsertItem(index, item);
            }
            else
            {
                throw new InvalidOperationException(Resources.UniqueObservableCollection_InvalidAttemptToInsertADuplicateItem);
            }
        }

        /// <summary>
        /// Replacing an item with itself at its own index is allowed; in [a, b], setting index 1 to
        /// a throws because a already sits at index 0.
        /// </summary>
        protected override void SetItem(int index, T item)
        {
            var oldIndex = IndexOf(item);

            if (oldIndex != -1 && oldIndex != index)
            {
                throw new InvalidOperationException(Resources.UniqueObservableCollection_InvalidAttemptToInsertADuplicateItem);
            }

            base.SetItem(index, item);
        }

        protected override void ClearItems()
        {
            // Copied first because each Remove changes the collection; observers get one Remove
            // notification per item rather than a single Reset.
            var items = new List<T>(this);
            foreach(var item in items)
            {
                Remove(item);
            }
        }
    }
}
