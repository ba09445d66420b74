using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace NORVOLOR.Mustang.ReactiveExtensions
{
    /// <summary>
    /// Rate limits that combine the values held back in an interval.
    /// </summary>
    public static class ChokeExtensions
    {
        /// <summary>
        /// The first value at once; values arriving within the interval after it are combined by
        /// the aggregator (the first of them with the type's default) and passed when it ends.
        /// </summary>
        public static IObservable<T> Choke<T>(this IObservable<T> source, Func<T, T, T> aggregator, TimeSpan interval)
        {
            return source.ThrottleResponsive(aggregator, interval);
        }

        /// <summary>
        /// Collection changes, at most one an interval: the changes held back are combined into
        /// one Add if all added items, else into one Replace with all items added and removed.
        /// </summary>
        public static IObservable<NotifyCollectionChangedEventArgs> ChokeCollectionChanged(this IObservable<NotifyCollectionChangedEventArgs> source, TimeSpan interval)
        {
            return source.ThrottleResponsive(Combine, interval);
        }

        private static NotifyCollectionChangedEventArgs Combine(NotifyCollectionChangedEventArgs first, NotifyCollectionChangedEventArgs second)
        {
            if (first == null)
            {
                return second;
            }

            var added = Items(first.NewItems).Concat(Items(second.NewItems)).ToList();
            if (first.Action == NotifyCollectionChangedAction.Add && second.Action == NotifyCollectionChangedAction.Add)
            {
                return new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, added);
            }

            var removed = Items(first.OldItems).Concat(Items(second.OldItems)).ToList();
            return new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, added, removed);
        }

        private static IEnumerable<object> Items(IList items)
        {
            return items?.Cast<object>() ?? Enumerable.Empty<object>();
        }
    }
}
