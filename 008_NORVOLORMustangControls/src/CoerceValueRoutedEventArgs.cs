using System.Windows;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// A routed event that lets handlers replace a proposed value.
    /// </summary>
    public class CoerceValueRoutedEventArgs : RoutedEventArgs
    {
        /// <summary>Initializes the arguments.</summary>
        public CoerceValueRoutedEventArgs(RoutedEvent routedEvent, object value)
            : base(routedEvent)
        {
            Value = value;
        }

        /// <summary>Gets or sets the value; handlers may replace it.</summary>
        public object Value { get; set; }
    }

    /// <summary>
    /// A routed event that lets handlers replace a proposed value of type T.
    /// </summary>
    public class CoerceValueRoutedEventArgs<T> : RoutedEventArgs
    {
        /// <summary>Initializes the arguments.</summary>
        public CoerceValueRoutedEventArgs(RoutedEvent routedEvent, T value)
            : base(routedEvent)
        {
            Value = value;
        }

        /// <summary>Gets or sets the value; handlers may replace it.</summary>
        public T Value { get; set; }
    }
}
