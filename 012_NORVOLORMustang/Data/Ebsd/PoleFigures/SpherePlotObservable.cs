using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace NORVOLOR.Mustang.Data.Ebsd.PoleFigures
{
    /// <summary>
    /// The events of a sphere plot as observable sequences (named by the arguments' type first,
    /// <c>FromWeakEvent&lt;TEventArgs, TSource&gt;</c>); the plot holds the subscriber only until
    /// the subscription is disposed.
    /// </summary>
    public static class SpherePlotObservable
    {
        /// <summary>An event of a plot, as its sender and arguments.</summary>
        public static IObservable<EventPattern<TSource, TEventArgs>> FromWeakEventPattern<TEventArgs, TSource>(this TSource source,
            Action<TSource, EventHandler<TEventArgs>> addHandler, Action<TSource, EventHandler<TEventArgs>> removeHandler)
            where TSource : SpherePlot
        {
            return Observable.Create<EventPattern<TSource, TEventArgs>>(observer =>
            {
                EventHandler<TEventArgs> handler = (s, e) => observer.OnNext(new EventPattern<TSource, TEventArgs>((TSource)s, e));
                addHandler(source, handler);
                return Disposable.Create(() => removeHandler(source, handler));
            });
        }

        /// <summary>An event of a plot, as its arguments.</summary>
        public static IObservable<TEventArgs> FromWeakEvent<TEventArgs, TSource>(this TSource source,
            Action<TSource, EventHandler<TEventArgs>> addHandler, Action<TSource, EventHandler<TEventArgs>> removeHandler)
            where TSource : SpherePlot
        {
            return source.FromWeakEventPattern(addHandler, removeHandler).Select(e => e.EventArgs);
        }
    }
}
