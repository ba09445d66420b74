using System;

namespace NORVOLOR.Mustang.Utilities
{
    /// <summary>
    /// Raising events whose handler may be null.
    /// </summary>
    public static class EventHandlerExtensions
    {
        /// <summary>Raises the event with empty arguments; does nothing without handlers.</summary>
        public static void Raise(this EventHandler handler, object sender)
        {
            handler?.Invoke(sender, EventArgs.Empty);
        }
    }
}
