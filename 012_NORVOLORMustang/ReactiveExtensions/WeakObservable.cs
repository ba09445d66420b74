using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace NORVOLOR.Mustang.ReactiveExtensions
{
    /// <summary>
    /// Change events as observable sequences through weak event managers, so that the source
    /// does not keep the subscriber alive.
    /// </summary>
    public static class WeakObservable
    {
        /// <summary>The property changes of an object, subscribed weakly.</summary>
        public static IObservable<EventPattern<PropertyChangedEventArgs>> FromWeakPropertyChangedPattern(this INotifyPropertyChanged source)
        {
            return Observable.Create<EventPattern<PropertyChangedEventArgs>>(observer =>
            {
                EventHandler<PropertyChangedEventArgs> handler = (s, e) => observer.OnNext(new EventPattern<PropertyChangedEventArgs>(s, e));
                PropertyChangedEventManager.AddHandler(source, handler, string.Empty);
                return Disposable.Create(() => PropertyChangedEventManager.RemoveHandler(source, handler, string.Empty));
            });
        }

        /// <summary>The property changes of an object, subscribed weakly, as their arguments.</summary>
        public static IObservable<PropertyChangedEventArgs> FromWeakPropertyChanged(this INotifyPropertyChanged source)
        {
            return source.FromWeakPropertyChangedPattern().Select(e => e.EventArgs);
        }

        /// <summary>Only the changes of the given properties (or of all, for an empty name).</summary>
        public static IObservable<PropertyChangedEventArgs> WherePropertiesAre(this IObservable<PropertyChangedEventArgs> source, params string[] propertyNames)
        {
            return source.Where(e => string.IsNullOrEmpty(e.PropertyName) || Array.IndexOf(propertyNames, e.PropertyName) >= 0);
        }

        /// <summary>The changes of a collection, subscribed weakly.</summary>
        public static IObservable<EventPattern<NotifyCollectionChangedEventArgs>> FromWeakCollectionChangedPattern(this INotifyCollectionChanged source)
        {
            return Observable.Create<EventPattern<NotifyCollectionChangedEventArgs>>(observer =>
            {
                EventHandler<NotifyCollectionChangedEventArgs> handler = (s, e) => observer.OnNext(new EventPattern<NotifyCollectionChangedEventArgs>(s, e));
                CollectionChangedEventManager.AddHandler(source, handler);
                return Disposable.Create(() => CollectionChangedEventManager.RemoveHandler(source, handler));
            });
        }

        /// <summary>
        /// An event of a source, added and removed by the given actions, as its event arguments;
        /// the source holds the subscriber only until the subscription is disposed.
        /// </summary>
        public static IObservable<EventArgs> FromWeakEvent<TSource>(this TSource source, Action<TSource, EventHandler> addHandler, Action<TSource, EventHandler> removeHandler)
        {
            return Observable.Create<EventArgs>(observer =>
            {
                EventHandler handler = (s, e) => observer.OnNext(e);
                addHandler(source, handler);
                return Disposable.Create(() => removeHandler(source, handler));
            });
        }

        /// <summary>An event of a source with typed arguments, as its event arguments.</summary>
        public static IObservable<TEventArgs> FromWeakEvent<TSource, TEventArgs>(this TSource source, Action<TSource, EventHandler<TEventArgs>> addHandler, Action<TSource, EventHandler<TEventArgs>> removeHandler)
        {
            return Observable.Create<TEventArgs>(observer =>
            {
                EventHandler<TEventArgs> handler = (s, e) => observer.OnNext(e);
                addHandler(source, handler);
                return Disposable.Create(() => removeHandler(source, handler));
            });
        }

        /// <summary>Only the changes of one property (or of all, for an empty name).</summary>
        public static IObservable<EventPattern<PropertyChangedEventArgs>> WherePropertyIs(this IObservable<EventPattern<PropertyChangedEventArgs>> source, string propertyName)
        {
            return source.Where(e => string.IsNullOrEmpty(e.EventArgs.PropertyName) || e.EventArgs.PropertyName == propertyName);
        }
    }
}
