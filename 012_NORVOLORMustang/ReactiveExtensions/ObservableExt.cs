using System;
using System.ComponentModel;
using System.Reactive.Concurrency;
using System.Reactive.Linq;

namespace NORVOLOR.Mustang.ReactiveExtensions
{
    /// <summary>
    /// Observable sequences of property changes and rate limits.
    /// </summary>
    public static class ObservableExt
    {
        /// <summary>The property changes of an object.</summary>
        public static IObservable<PropertyChangedEventArgs> FromPropertyChanged(INotifyPropertyChanged source)
        {
            return Observable.FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(
                                 h => source.PropertyChanged += h,
                                 h => source.PropertyChanged -= h)
                             .Select(e => e.EventArgs);
        }

        /// <summary>Only the changes of one property.</summary>
        public static IObservable<PropertyChangedEventArgs> WherePropertyIs(this IObservable<PropertyChangedEventArgs> source, string propertyName)
        {
            return source.Where(e => string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == propertyName);
        }

        /// <summary>
        /// Passes a value at once when none passed in the last interval; later values in the
        /// interval are held, and the last of them is passed when it ends.
        /// </summary>
        public static IObservable<T> ThrottleResponsive<T>(this IObservable<T> source, TimeSpan interval)
        {
            return RateLimit(source, interval, DefaultScheduler.Instance);
        }

        /// <summary>
        /// As ThrottleResponsive, but the values held in an interval are combined by the
        /// aggregator (the first of them with the type's default), and the combination is passed
        /// when the interval ends.
        /// </summary>
        public static IObservable<T> ThrottleResponsive<T>(this IObservable<T> source, Func<T, T, T> aggregator, TimeSpan interval)
        {
            return RateLimit(source, interval, DefaultScheduler.Instance, aggregator);
        }

        /// <summary>
        /// At most one value an interval: the first at once, the last of the rest at the interval's end.
        /// </summary>
        public static IObservable<T> Choke<T>(this IObservable<T> source, TimeSpan interval)
        {
            return RateLimit(source, interval, DefaultScheduler.Instance);
        }

        private static IObservable<T> RateLimit<T>(IObservable<T> source, TimeSpan interval, IScheduler scheduler, Func<T, T, T> aggregator = null)
        {
            return Observable.Create<T>(observer =>
            {
                var gate = new object();
                var windowOpen = false;
                var hasPending = false;
                var pending = default(T);
                var timer = new System.Reactive.Disposables.SerialDisposable();

                void OpenWindow()
                {
                    windowOpen = true;
                    timer.Disposable = scheduler.Schedule(interval, () =>
                    {
                        lock (gate)
                        {
                            if (hasPending)
                            {
                                hasPending = false;
                                observer.OnNext(pending);
                                OpenWindow();
                            }
                            else
                            {
                                windowOpen = false;
                            }
                        }
                    });
                }

                var subscription = source.Subscribe(
                    value =>
                    {
                        lock (gate)
                        {
                            if (windowOpen)
                            {
                                pending = aggregator == null ? value : aggregator(hasPending ? pending : default(T), value);
                                hasPending = true;
                            }
                            else
                            {
                                observer.OnNext(value);
                                OpenWindow();
                            }
                        }
                    },
                    observer.OnError,
                    observer.OnCompleted);
                return new System.Reactive.Disposables.CompositeDisposable(subscription, timer);
            });
        }
    }
}
