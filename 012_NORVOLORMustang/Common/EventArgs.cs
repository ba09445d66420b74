namespace NORVOLOR.Mustang.Common
{
    /// <summary>
    /// Event data holding one value.
    /// </summary>
    public class EventArgs<T> : System.EventArgs
    {
        /// <summary>Initializes the event data with its value.</summary>
        public EventArgs(T value)
        {
            Value = value;
        }

        /// <summary>Gets the value.</summary>
        public T Value { get; }
    }
}
