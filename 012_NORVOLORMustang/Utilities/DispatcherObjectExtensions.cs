using System;
using System.Windows.Threading;

namespace NORVOLOR.Mustang.Utilities
{
    /// <summary>
    /// Runs work on an object's dispatcher thread.
    /// </summary>
    public static class DispatcherObjectExtensions
    {
        /// <summary>Runs the action now when on the object's thread, else waits for its dispatcher to run it.</summary>
        public static void InvokeOnDispatcherThread(this DispatcherObject dispatcherObject, Action action)
        {
            if (dispatcherObject.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcherObject.Dispatcher.Invoke(action);
            }
        }

        /// <summary>Runs the action now when on the object's thread, else queues it on its dispatcher and returns.</summary>
        public static void ExecuteOnDispatcherThread(this DispatcherObject dispatcherObject, Action action)
        {
            if (dispatcherObject.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcherObject.Dispatcher.BeginInvoke(action);
            }
        }
    }
}
