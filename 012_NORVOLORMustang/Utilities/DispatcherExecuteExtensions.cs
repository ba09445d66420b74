using System;
using System.Windows.Threading;

namespace NORVOLOR.Mustang.Utilities
{
    /// <summary>
    /// Hands work to an object's dispatcher thread without waiting for it.
    /// </summary>
    public static class DispatcherExecuteExtensions
    {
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
