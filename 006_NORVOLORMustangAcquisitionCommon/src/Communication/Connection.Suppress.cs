using System;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Management.Communication
{
    public abstract partial class Connection
    {
        /// <summary>
        /// Runs an action, logging and swallowing any exception of type <typeparamref name="T"/>.
        /// </summary>
        /// <typeparam name="T">The type of exception to suppress.</typeparam>
        /// <param name="action">The action to run.</param>
        /// <param name="message">The message logged with a suppressed exception.</param>
        protected static void Suppress<T>(Action action, string message) where T : Exception
        {
            try
            {
                action();
            }
            catch (T ex)
            {
                Log.Error(message, ex);
            }
        }
    }
}
