/*
 * Turns a collection's CollectionChanged event into an observable of its event arguments.
 */
using System;
using System.Collections.Specialized;
using System.Reactive.Linq;

namespace NORVOLOR.Mustang.ReactiveExtensions
{
    /// <summary>
    /// Collection-change notifications as observables.
    /// </summary>
    public static class CollectionObservable
    {
        /// <summary>The collection's CollectionChanged events.</summary>
        public static IObservable<NotifyCollectionChangedEventArgs> FromCollectionChanged(this INotifyCollectionChanged source)
        {
            // Each subscription adds its own handler and removes it on dispose; until then the
            // source holds that handler strongly.
            return Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                h => source.CollectionChanged += h, h => source.CollectionChanged -= h).Select(e => e.EventArgs);
        }
    }
}
