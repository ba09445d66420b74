using System;
using System.Windows.Controls;
using System.Reflection;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Controls.Primitives;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// A Slider that supports automatically formatting of the ToolTip value used to indicate the Slider's value.
    /// </summary>
    public class FormattedSlider : Slider
    {
        /// <summary>
        /// This is a getter/setter property to formats auto tool tip.
        /// </summary>
        /// <value>The automatic tool tip format.</value>
        public string AutoToolTipFormat
        {
            get { return autoToolTipFormat; }
            set { autoToolTipFormat = value; }
        }

        /// <summary>
        ///     Called before the DragStarted event occurs.
        /// </summary>
        /// <param name="e">Event data for the event.</param>
        protected override void OnThumbDragStarted(DragStartedEventArgs e)
        {
            base.OnThumbDragStarted(e);
            FormatAutoToolTipContent();
        }

        /// <summary>
        ///     Reacts to the dragging of the thumb using the mouse.
        /// </summary>
        /// <param name="e">Event data for the event.</param>
        protected override void OnThumbDragDelta(DragDeltaEventArgs e)
        {
            base.OnThumbDragDelta(e);
            FormatAutoToolTipContent();
        }

        /// <summary>
        ///     Formats the tooltip content during all value updates.
        /// </summary>
        private void FormatAutoToolTipContent()
        {
            // Formatting is applied only when a format string is set and the slider's tooltip
            // exists.
            if (string.IsNullOrEmpty(AutoToolTipFormat) || AutoToolTip == null)
            {
                return;
            }

            // The base class has already written the tooltip text for the current value. Reparsing
            // it keeps any rounding the base applied, and the raw Value is used when the text does
            // not parse.
            string contentString = AutoToolTip.Content as string;
            double contentValue;
            // Try and retrieve the actual numerical value behind the formatted string
            if (!double.TryParse(contentString, out contentValue))
            {
                // If we failed above, get the raw value
                contentValue = Value;
            }

            // Apply new formatting
            double value = contentValue;
            // When Value is bound through a converter, the tooltip shows the converted value. The
            // converter must return a double, or the cast throws.
            Binding binding = BindingOperations.GetBinding(this, ValueProperty);
            if (binding != null && binding.Converter != null)
            {
                value = (double)binding.Converter.Convert(value, typeof(double), binding.ConverterParameter, binding.ConverterCulture ?? CultureInfo.CurrentCulture);
            }
            // The result is formatted with the current culture. For example, the format "{0:F1}
            // mm" with a value of 2.345 shows "2.3 mm" in an English culture.
            AutoToolTip.Content = String.Format(CultureInfo.CurrentCulture, AutoToolTipFormat, value);
        }

        /// <summary>
        ///     A private read-only property that accesses the ToolTip that is shown
        ///     when moving the thumb of the slider.
        /// </summary>
        private ToolTip AutoToolTip
        {
            get
            {
                // The tooltip is created by the base Slider and kept in a private field, so it is
                // read by reflection. The value is cached only once it is non-null, so the field
                // is checked again until the tooltip exists.
                if (autoToolTip == null)
                {
                    // If the field name is not present in the framework, GetField returns null and
                    // the next line throws.
                    FieldInfo ToolTipInfo = typeof(System.Windows.Controls.Slider).GetField("_autoToolTip", BindingFlags.Instance | BindingFlags.NonPublic);
                    autoToolTip = ToolTipInfo.GetValue(this) as ToolTip;
                }
                return autoToolTip;
            }
        }

        private ToolTip autoToolTip;
        private string autoToolTipFormat;
    }
}
