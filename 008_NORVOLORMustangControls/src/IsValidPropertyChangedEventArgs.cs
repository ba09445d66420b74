using System.Windows;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// Raised when a numeric text box's text becomes valid or invalid.
    /// </summary>
    public class IsValidPropertyChangedEventArgs : RoutedEventArgs
    {
        /// <summary>Initializes the arguments.</summary>
        public IsValidPropertyChangedEventArgs(RoutedEvent routedEvent, string text, double value, bool isValid)
            : base(routedEvent)
        {
            Text = text;
            Value = value;
            IsValid = isValid;
        }

        /// <summary>Gets the text.</summary>
        public string Text { get; }

        /// <summary>Gets the value.</summary>
        public double Value { get; }

        /// <summary>Gets whether the text is valid.</summary>
        public bool IsValid { get; }
    }
}
