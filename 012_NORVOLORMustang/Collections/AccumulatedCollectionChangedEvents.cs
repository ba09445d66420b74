using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Linq;

namespace NORVOLOR.Mustang.Collections
{
    /// <summary>
    /// The kind of a collection change.
    /// </summary>
    public enum CollectionChangedAction
    {
        /// <summary>Items were added.</summary>
        Add,

        /// <summary>Items were removed.</summary>
        Remove,

        /// <summary>The collection changed as a whole.</summary>
        Reset
    }

    /// <summary>
    /// Consecutive collection changes of one kind, with the items they concern.
    /// </summary>
    public class AccumulatedCollectionChangedEvents<T>
    {
        /// <summary>Initializes the changes.</summary>
        public AccumulatedCollectionChangedEvents(CollectionChangedAction action, IEnumerable<T> collection)
        {
            Action = action;
            Collection = collection.ToList();
        }

        /// <summary>Gets the kind of change.</summary>
        public CollectionChangedAction Action { get; }

        /// <summary>Gets the items added or removed; empty for a reset.</summary>
        public IList<T> Collection { get; }
    }

    /// <summary>
    /// Collection changes as observable sequences.
    /// </summary>
    public static class CollectionChangedObservables
    {
        /// <summary>
        /// The changes of a collection: an add or a remove with its items, a replace as a remove
        /// and an add, a reset as a reset; moves change no membership and are left out.
        /// </summary>
        public static IObservable<AccumulatedCollectionChangedEvents<T>> FromCollectionChangedToAccumulatingCollectionChanged<T>(
            this ILockingObservableCollection<T> collection)
        {
            return Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                                 h => collection.CollectionChanged += h,
                                 h => collection.CollectionChanged -= h)
                             .SelectMany(e => ToChanges<T>(e.EventArgs));
        }

        /// <summary>
        /// Gathers the changes of each time window into one list, joining consecutive changes of
        /// the same kind; windows without changes give nothing.
        /// </summary>
        public static IObservable<IList<AccumulatedCollectionChangedEvents<T>>> AccumulateCollectionChanged<T>(
            this IObservable<AccumulatedCollectionChangedEvents<T>> changes, TimeSpan window)
        {
            return changes.Buffer(window)
                          .Where(batch => batch.Count > 0)
                          .Select(Join);
        }

        private static IEnumerable<AccumulatedCollectionChangedEvents<T>> ToChanges<T>(NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    return new[] { new AccumulatedCollectionChangedEvents<T>(CollectionChangedAction.Add, e.NewItems.Cast<T>()) };
                case NotifyCollectionChangedAction.Remove:
                    return new[] { new AccumulatedCollectionChangedEvents<T>(CollectionChangedAction.Remove, e.OldItems.Cast<T>()) };
                case NotifyCollectionChangedAction.Replace:
                    return new[]
                    {
                        new AccumulatedCollectionChangedEvents<T>(CollectionChangedAction.Remove, e.OldItems.Cast<T>()),
                        new AccumulatedCollectionChangedEvents<T>(CollectionChangedAction.Add, e.NewItems.Cast<T>())
                    };
                case NotifyCollectionChangedAction.Reset:
                    return new[] { new AccumulatedCollectionChangedEvents<T>(CollectionChangedAction.Reset, Enumerable.Empty<T>()) };
                default:
                    return Enumerable.Empty<AccumulatedCollectionChangedEvents<T>>();
            }
        }

        private static IList<AccumulatedCollectionChangedEvents<T>> Join<T>(IList<AccumulatedCollectionChangedEvents<T>> batch)
        {
            var joined = new List<AccumulatedCollectionChangedEvents<T>>();
            foreach (var change in batch)
            {
                var last = joined.LastOrDefault();
                if (last != null && last.Action == change.Action)
                {
                    joined[joined.Count - 1] = new AccumulatedCollectionChangedEvents<T>(change.Action, last.Collection.Concat(change.Collection));
                }
                else
                {
                    joined.Add(change);
                }
            }
            return joined;
        }
    }
}
