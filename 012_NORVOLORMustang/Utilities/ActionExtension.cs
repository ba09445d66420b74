using System;
using System.Threading;
using System.Threading.Tasks;

namespace NORVOLOR.Mustang.Utilities
{
    /// <summary>
    /// Runs an action once calls to it have paused.
    /// </summary>
    public static class ActionExtension
    {
        /// <summary>
        /// Runs <paramref name="action"/> <paramref name="milliseconds"/> after the last of a burst
        /// of calls that share <paramref name="pending"/>: each call cancels the one before. The
        /// action runs on <paramref name="scheduler"/> (the thread pool if null); an exception goes
        /// to <paramref name="onError"/> when one is given. <paramref name="cancellationToken"/>
        /// cancels the pending run.
        /// </summary>
        public static void Debounce(Action action, ref object pending, object lockObject, int milliseconds,
            Action<Exception> onError, CancellationToken? cancellationToken, TaskScheduler scheduler)
        {
            CancellationTokenSource source;
            lock (lockObject)
            {
                (pending as CancellationTokenSource)?.Cancel();
                source = cancellationToken.HasValue
                    ? CancellationTokenSource.CreateLinkedTokenSource(cancellationToken.Value)
                    : new CancellationTokenSource();
                pending = source;
            }

            var token = source.Token;
            Task.Delay(milliseconds, token).ContinueWith(delay =>
            {
                try
                {
                    action();
                }
                catch (Exception ex) when (onError != null)
                {
                    onError(ex);
                }
            }, token, TaskContinuationOptions.OnlyOnRanToCompletion, scheduler ?? TaskScheduler.Default);
        }
    }
}
