using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// This custom control extends the WPF textbox to accept number values only, with additional functionality:
    /// DecimalPlaces (number of decimal places in the value use - rounded for display)
    /// SignificantDigits (number of significant digits in the value to use)
    /// MaxValue (the maximum valid value for the control)
    /// MinValue (the minimum valid value for the control)
    /// MaxLength (maximum value for the length of the string representing the number)
    /// Value (the (double) value as represented in the control, must be between MinValue and MaxValue)
    /// FixedPrecisionDisplay (if true, the displayed value will be increased/decreased to the decimal places, otherwise will use the actual value)
    /// Units (the strings representing the values units that will be injected into error messages)
    /// Text (the (string) representation of the Value in the control)
    /// Error (the error message that will be displayed when the number is invalid, will be auto-generated if not set)
    ///
    /// Features:
    /// - Only allows numbers/decimal places to be entered in control
    /// - Allows minimum and maximum valid values (allowing control user to fix before Value is changed)
    /// - Allows setting of decimal places (values beyond this are ignored)
    /// - Allows a maximum number length (stops the user typing values beyond this number of characters)
    /// - Attempts to set the Value property if is a valid number for the TwoWay binding that is set in the DependencyObject
    /// - Can provide a message when the number is invalid (auto-generates if not specified)
    /// - Sets the IsValid property if the Value is valid, will be read-only so cannot be modified by others but can be bound to
    /// </summary>
    public partial class NumericTextBox: UserControl, INotifyPropertyChanged, IDataErrorInfo
    {
        #region Private variables
        // Default values
        private const int DefaultNumberOfDecimalPlaces = 2;
        /// <summary>
        /// 0 means no precision specifier, so values format with plain "G".
        /// </summary>
        private const int DefaultNumberOfSignificantDigits = 0;
        private const double DefaultMinValue = double.MinValue;
        private const double DefaultMaxValue = double.MaxValue;
        private const double DefaultValue = 0.0;
        private const string DefaultTextValue = "0.00";

        // This convoluted logic is required for testing when we are not in a real WPF app and this will return null
        [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "Required for testing.")]
        private readonly RoutedEventHandler loadedEventHandler;

        // This convoluted logic is required for testing
        private bool isLoadedLocal;

        /// <summary>
        /// This literal is not culture-formatted and is shown until Loaded rewrites it from Value.
        /// </summary>
        private string internalText = DefaultTextValue;

        private static readonly string ValidCharacters = GetValidCharacters();
        #endregion

        #region Public dependency properties
        /// <summary>
        /// The number value of the control represented by a string (read-only).
        /// </summary>
        public string Text
        {
            // this is a read only dependency property - so it can be bound two way on another object to force refreshing this textbox
            get => (string)GetValue(TextProperty.DependencyProperty);
        }

        internal static readonly DependencyPropertyKey TextProperty =
            DependencyProperty.RegisterReadOnly(
                "Text",
                typeof(string),
                typeof(NumericTextBox),
                new PropertyMetadata(DefaultTextValue, null, CooerceTextProperty));

        /// <summary>
        /// Cooerce the text property to the internally represented text.
        /// </summary>
        /// <param name="d">The object the property is set on.</param>
        /// <param name="baseValue">The new base value.</param>
        /// <returns>The coerced value.</returns>
        public static object CooerceTextProperty(DependencyObject d, object baseValue)
        {
            if (d is not NumericTextBox control)
            {
                return baseValue;
            }

            // The base value is ignored, so after coercion Text always equals InternalText.
            return control.InternalText;
        }

        /// <summary>
        /// The minimum valid value for the control's value.
        /// This defaults to the minimum double value (double.MinValue),
        /// so by default the value cannot be less than this.
        /// </summary>
        public double MinValue
        {
            get => (double)GetValue(MinValueProperty);
            set => SetValue(MinValueProperty, value);
        }

        /// <summary>
        /// Register the MinValue property as a DependencyProperty.
        /// Affects: MaxLength.
        /// Sets Text depending on provided value.
        /// </summary>
        /// <remarks>You do not need to call this method.</remarks>
        [SuppressMessage("Maintainability", "CA1502: Avoid excessive complexity", Justification = "Code required to cover possible scenarios.")]
        [SuppressMessage("Diagnostics", "CA1031: Modify", Justification = "Exception not caused here no action available.")]
        [SuppressMessage("Microsoft.Style", "IDE0060:RemoveUnusedParameter", Justification = "RemoveUnusedParameter")]
        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register(
                "MinValue",
                typeof(double),
                typeof(NumericTextBox),
                new PropertyMetadata(DefaultMinValue, MinValuePropertyChanged));

        /// <summary>
        /// Handle the change to the MinValue property.
        /// </summary>
        /// <param name="d">The object the property is set on.</param>
        /// <param name="e">The property changed handler.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Code required to cover possible scenarios.")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Exception not caused here no action available.")]
        [SuppressMessage("Microsoft.Style", "IDE0060:RemoveUnusedParameter", Justification = "The argument e is required as it is the property changed handler.")]
        public static void MinValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Recomputes MaxLength and revalidates, but leaves the text as typed, even if it is
            // now out of range.
            SetMaxLength(d);
            RevalidateCurrentText(d);
        }

        /// <summary>
        /// The maximum valid value for the control's value.
        /// This defaults to the maximum double value (double.MaxValue),
        /// so by default the value cannot be greater than this.
        /// </summary>
        public double MaxValue
        {
            get => (double)GetValue(MaxValueProperty);
            set => SetValue(MaxValueProperty, value);
        }

        /// <summary>
        /// Register the MaxValue property as a DependencyProperty.
        /// Affects: MaxLength.
        /// Sets Text depending on provided value.
        /// </summary>
        /// <remarks>You do not need to call this method.</remarks>
        [SuppressMessage("Maintainability", "CA1502: Avoid excessive complexity", Justification = "Code required to cover possible scenarios.")]
        [SuppressMessage("Diagnostics", "CA1031: Modify", Justification = "Exception not caused here no action available.")]
        [SuppressMessage("Microsoft.Style", "IDE0060:RemoveUnusedParameter", Justification = "RemoveUnusedParameter")]
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register(
                "MaxValue",
                typeof(double),
                typeof(NumericTextBox),
                new PropertyMetadata(DefaultMaxValue, MaxValuePropertyChanged));

        /// <summary>
        /// Handle the change to the MaxValue property.
        /// </summary>
        /// <param name="d">The object the property is set on.</param>
        /// <param name="e">The property changed handler.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Code required to cover possible scenarios.")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Exception not caused here no action available.")]
        [SuppressMessage("Microsoft.Style", "IDE0060:RemoveUnusedParameter", Justification = "The argument e is required as it is the property changed handler.")]
        public static void MaxValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SetMaxLength(d);
            RevalidateCurrentText(d);
        }

        /// <summary>
        /// As this property is read-only you can set its value in the constructor using SetValue.
        /// The length of the string.
        /// This is automatically recalculated based on the MinValue, MaxValue and DecimalPlaces values,
        /// and is equivalent to the length of:
        /// If DecimalPlaces > 0, the MaxValue as a string the NumberFormatInfo.CurrentInfo.NumberDecimalSeparator length number of chars, the DecimalPlaces
        /// Otherwise the MaxValue or MinValue length, whichever is the largest.
        /// This property is read-only so should not be modified manually - affects WPF defaults only though.
        /// </summary>
        public int MaxLength
        {
            // Stays at the registered default 0 until MinValue, MaxValue or DecimalPlaces changes,
            // since only their handlers call SetMaxLength.
            get => (int)GetValue(MaxLengthProperty.DependencyProperty);
            private set => SetValue(MaxLengthProperty, value);
        }

        /// <summary>
        /// Register the MaxLength property as a read-only DependencyProperty.
        /// </summary>
        /// <remarks>You do not need to call this method.</remarks>
        public static readonly DependencyPropertyKey MaxLengthProperty =
            DependencyProperty.RegisterReadOnly(
                "MaxLength",
                typeof(int),
                typeof(NumericTextBox),
                new PropertyMetadata(0, null));

        /// <summary>
        /// The (double) value of the control, bound two way by default - example below.
        /// <code>
        /// <xcontrols:NumericTextBox BorderThickness="0" Units="(seconds)" MinValue="1" MaxValue="10000" DecimalPlaces="1" Value="{Binding Path=InternalValue, Mode=OneWay}" />
        /// </code>
        /// </summary>
        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// Register the Value property as a DependencyProperty.
        /// Affects: Text.
        /// Sets Text depending on provided value.
        /// </summary>
        /// <remarks>You do not need to call this method.</remarks>
        [SuppressMessage("Maintainability", "CA1502: Avoid excessive complexity", Justification = "Code required to cover possible scenarios.")]
        [SuppressMessage("Microsoft.Style", "IDE0060:RemoveUnusedParameter", Justification = "RemoveUnusedParameter")]
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(
                "Value",
                typeof(double),
                typeof(NumericTextBox),
                new FrameworkPropertyMetadata(DefaultValue, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ValuePropertyChanged));

        /// <summary>
        /// Handle the change to the Value property.
        /// </summary>
        /// <param name="d">The object the property is set on.</param>
        /// <param name="e">The property changed handler.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Changes should occur in one place.")]
        [SuppressMessage("Microsoft.Style", "IDE0060:RemoveUnusedParameter", Justification = "The argument e is required as it is the property changed handler.")]
        public static void ValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(d))
            {
                return;
            }

            if (d is not NumericTextBox control)
            {
                return;
            }

            var decimalPlaces = control.DecimalPlaces;
            var text = control.InternalText;
            var newValue = (double)e.NewValue;

            // Text that does not parse becomes NaN, which compares unequal to every new value
            // below.
            if (!double.TryParse(text, GetNumberStyle(decimalPlaces, control.IsFlexibleDecimalPlaces), CultureInfo.CurrentCulture, out var currentValue))
            {
                currentValue = double.NaN;
            }

            // The text is rewritten from the new Value only when it no longer parses to that
            // number, so a Value that came from the user's own text does not reformat it mid-edit.
            // A new value equal to FallbackValue with UseFallbackValue set is skipped, so the
            // invalid entry stays visible. NaN never equals itself, so the last clause is what
            // skips the rewrite when both FallbackValue and the new value are NaN.
            if (!control.IsInitialized || (currentValue != newValue && (!control.UseFallbackValue || newValue != control.FallbackValue)
                && (!double.IsNaN(control.FallbackValue) || !double.IsNaN(newValue))))
            {
                SetInternalTextValue(d, false);
            }
        }

        /// <summary>
        /// The fixed precision flag for number representation.
        /// </summary>
        /// <remarks>If set then the Value will always be displayed with the exact number of decimal places specified.</remarks>
        public bool FixedPrecisionDisplay
        {
            get => (bool)GetValue(FixedPrecisionDisplayProperty);
            set => SetValue(FixedPrecisionDisplayProperty, value);
        }

        /// <summary>
        /// Register the FixedPrecisionDisplay property as a DependencyProperty.
        /// Affects: Text.
        /// </summary>
        /// <remarks>You do not need to call this method.</remarks>
        [SuppressMessage("Maintainability", "CA1502: Avoid excessive complexity", Justification = "Code required to cover possible scenarios.")]
        [SuppressMessage("Microsoft.Style", "IDE0060:RemoveUnusedParameter", Justification = "RemoveUnusedParameter")]
        public static readonly DependencyProperty FixedPrecisionDisplayProperty =
           DependencyProperty.Register(
               "FixedPrecisionDisplay",
               typeof(bool),
               typeof(NumericTextBox),
               new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.None, FixedPrecisionDisplayPropertyChanged));

        /// <summary>
        /// Handle the change to the FixedPrecisionDisplay property.
        /// </summary>
        /// <param name="d">The object the property is set on.</param>
        /// <param name="e">The property changed handler.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Code required to cover possible scenarios.")]
        [SuppressMessage("Microsoft.Style", "IDE0060:RemoveUnusedParameter", Justification = "The argument e is required as it is the property changed handler.")]
        public static void FixedPrecisionDisplayPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(d))
            {
                return;
            }

            if (d is not NumericTextBox control)
            {
                return;
            }

            // Reformats only. Validation reruns only if the text actually changes.
            SetInternalTextValue(d, false);
        }

        /// <summary>
        /// As this property is read-only you can set its value in the constructor using SetValue.
        /// The valid flag set if the Value is valid based on the entry number.
        /// Raises the IsValidChanged event if changed.
        /// Read only - updated automatically.
        /// </summary>
        public bool IsValid
        {
            get => (bool)GetValue(IsValidProperty.DependencyProperty);
            private set => SetValue(IsValidProperty, value);
        }

        /// <summary>
        /// Register the IsValid property as a read-only DependencyProperty.
        /// </summary>
        /// <remarks>You do not need to call this method.</remarks>
        [SuppressMessage("Maintainability", "CA1502: Avoid excessive complexity", Justification = "Code required to cover possible scenarios.")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Changes should occur in one place.")]
        [SuppressMessage("Microsoft.Style", "IDE0060:RemoveUnusedParameter", Justification = "RemoveUnusedParameter")]
        public static readonly DependencyPropertyKey IsValidProperty =
            DependencyProperty.RegisterReadOnly(
                "IsValid",
                typeof(bool),
                typeof(NumericTextBox),
                new PropertyMetadata(false, IsValidPropertyChanged, CooerceIsValidProperty));

        /// <summary>
        /// Handle the change to the IsValid property.
        /// </summary>
        /// <param name="d">The object the property is set on.</param>
        /// <param name="e">The property changed handler.</param>
        [SuppressMessage("Microsoft.Style", "IDE0060:RemoveUnusedParameter", Justification = "The argument e is required as it is the property changed handler.")]
        public static void IsValidPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The arguments capture InternalText and Value at the moment of change. WPF calls this
            // only when the coerced effective value changes, so the event is not raised on every
            // coercion.
            if (d is NumericTextBox control)
            {
                // raise an IsValidChanged event
                var isValidPropertyChangedEventArgs = new IsValidPropertyChangedEventArgs(IsValidChangedEvent, control.InternalText, control.Value, control.IsValid);
                control.RaiseEvent(isValidPropertyChangedEventArgs);
            }
        }

        /// <summary>
        /// Cooerce the IsValid property to be not true if we are not loaded.
        /// </summary>
        /// <param name="d">The object the property is set on.</param>
        /// <param name="baseValue">The new base value.</param>
        /// <returns>The coerced value.</returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Changes should occur in one place.")]
        public static object CooerceIsValidProperty(DependencyObject d, object baseValue)
        {
            // This coercion also writes state. If the text parses, has allowed decimal places and
            // is in range (or ReturnInvalidValue is set), the parsed number goes into Value.
            // Otherwise, with UseFallbackValue set, FallbackValue goes into Value. The returned
            // flag is true only for an in-range value with allowed decimal places.
            if (d is not NumericTextBox control)
            {
                return false;
            }

            // Until Loaded or the test constructor sets the flag, IsValid stays false and nothing
            // is written to Value. The literal initial text therefore cannot overwrite a bound
            // Value before the binding has delivered it.
            if (!control.isLoadedLocal)
            {
                return false;
            }

            // cooerce value so that only 'decimal place' precision is allowed in calculations, values are still bound
            var decimalPlaces = control.DecimalPlaces;
            // Limits are rounded to DecimalPlaces before comparing. For example, MaxValue 10.006
            // with 2 places becomes 10.01, so "10.01" passes. Math.Round throws
            // ArgumentOutOfRangeException for digits outside 0 to 15, so DecimalPlaces must stay
            // in that range.
            var minValue = Math.Round(control.MinValue, decimalPlaces);
            var maxValue = Math.Round(control.MaxValue, decimalPlaces);
            var text = control.InternalText;

            // Parsed with the same style and culture as ValuePropertyChanged. A different style
            // there would see a mismatch and reformat the text mid-edit.
            if (double.TryParse(text, GetNumberStyle(decimalPlaces, control.IsFlexibleDecimalPlaces), CultureInfo.CurrentCulture, out var value))
            {
                var isValidValue = value >= minValue && value <= maxValue;

                // if within valid range and valid decimal places then it's okay
                if (isValidValue || control.ReturnInvalidValue)
                {
                    if (control.IsFlexibleDecimalPlaces || IsValidNumberOfDecimalPlaces(text, decimalPlaces))
                    {
                        // if initialised then set value bindings
                        if (control.IsInitialized)
                        {
                            var binding = BindingOperations.GetBinding(control, ValueProperty);
                            // Writing only on a difference avoids a redundant set. When the write
                            // does happen, ValuePropertyChanged parses the same text, finds it
                            // equal to the new Value and leaves the user's text as typed.
                            if (value != control.Value)
                            {
                                // don't set it if our Value is completely bound with one way binding, otherwise throws an exception
                                if (binding == null || binding.Mode != BindingMode.OneWay)
                                {
                                    // With a OneWay binding on Value, the typed number never
                                    // reaches Value, but IsValid still reports the range check.
                                    d.SetValue(ValueProperty, value);
                                }
                            }
                        }

                        // Returns the range result, so with ReturnInvalidValue an out-of-range
                        // number still reaches Value while IsValid is false.
                        return isValidValue;
                    }
                }
            }

            // if use fallback value then set it here
            var fallbackBinding = BindingOperations.GetBinding(control, ValueProperty);
            if (control.UseFallbackValue && (fallbackBinding == null || fallbackBinding.Mode != BindingMode.OneWay))
            {
                // Reached for text that does not parse, text with too many decimal places, or an
                // out-of-range value without ReturnInvalidValue. This write re-enters
                // ValuePropertyChanged, whose FallbackValue check keeps the invalid text on
                // screen.
                control.Value = control.FallbackValue;
            }

            return false;
        }

        /// <summary>
        /// The decimal places for the value of the control.
        /// This is constrained to the DecimalPlaces of the MinValue or MaxValue, whichever has the greater DecimalPlaces.
        /// </summary>
        public int DecimalPlaces
        {
            get => (int)GetValue(DecimalPlacesProperty);
            set => SetValue(DecimalPlacesProperty, value);
        }

        /// <summary>
        /// Register the DecimalPlaces property as a DependencyProperty.
        /// Affects: MinValue, MaxValue, MaxLength, Text.
        /// </summary>
        /// <remarks>You do not need to call this method.</remarks>
        [SuppressMessage("Microsoft.Style", "IDE0060:RemoveUnusedParameter", Justification = "RemoveUnusedParameter")]
        public static readonly DependencyProperty DecimalPlacesProperty =
            DependencyProperty.Register(
                "DecimalPlaces",
                typeof(int),
                typeof(NumericTextBox),
                new PropertyMetadata(DefaultNumberOfDecimalPlaces, DecimalPlacesPropertyChanged));

        /// <summary>
        /// Handle the change to the DecimalPlaces property.
        /// </summary>
        /// <param name="d">The object the property is set on.</param>
        /// <param name="e">The property changed handler.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Changes should occur in one place.")]
        [SuppressMessage("Microsoft.Style", "IDE0060:RemoveUnusedParameter", Justification = "The argument e is required as it is the property changed handler.")]
        public static void DecimalPlacesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SetMaxLength(d);
            SetInternalTextValue(d, false);
            // Needed for the case where the text did not change; a changed text already raises
            // PropertyChanged through the InternalText setter. MaxLength and the text are updated
            // first, so validation sees the text for the new number of places.
            RevalidateCurrentText(d);
        }

        /// <summary>
        /// The number of significant digits for the value of the control.
        /// This takes precedence over the DecimalPlaces for conversion of the Value to a string. Normally leave this to zero.
        /// This is constrained to the DecimalPlaces of the MinValue or MaxValue, whichever has the greater DecimalPlaces.
        /// The Value is rounded for any calculations to the MaximumDecimalPlaces based on MinValue or MaxValue, whichever is the greater.
        /// </summary>
        public int SignificantDigits
        {
            get => (int)GetValue(SignificantDigitsProperty);
            set => SetValue(SignificantDigitsProperty, value);
        }

        /// <summary>
        /// Register the SignificantDigits property as a DependencyProperty.
        /// Affects: Text.
        /// </summary>
        /// <remarks>You do not need to call this method.</remarks>
        [SuppressMessage("Microsoft.Style", "IDE0060:RemoveUnusedParameter", Justification = "RemoveUnusedParameter")]
        public static readonly DependencyProperty SignificantDigitsProperty =
            DependencyProperty.Register(
                "SignificantDigits",
                typeof(int),
                typeof(NumericTextBox),
                new PropertyMetadata(DefaultNumberOfSignificantDigits, SignificantDigitsPropertyChanged));

        /// <summary>
        /// Handle the change to the SignificantDigits property.
        /// </summary>
        /// <param name="d">The object the property is set on.</param>
        /// <param name="e">The property changed handler.</param>
        [SuppressMessage("Microsoft.Style", "IDE0060:RemoveUnusedParameter", Justification = "The argument e is required as it is the property changed handler.")]
        public static void SignificantDigitsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SetInternalTextValue(d, false);
            RevalidateCurrentText(d);
        }

        /// <summary>
        /// The units for the value in the control.
        /// This is displayed only in error messages and does not take part in the value of the control.
        /// </summary>
        public string Units
        {
            get => (string)GetValue(UnitsProperty);
            set => SetValue(UnitsProperty, value);
        }

        /// <summary>
        /// Register the Units property as a DependencyProperty.
        /// </summary>
        /// <remarks>You do not need to call this method.</remarks>
        [SuppressMessage("Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Code required to cover possible scenarios.")]
        [SuppressMessage("Miscellaneous Maintenance", "RCS1058:Use compound assignment ", Justification = "RCS1058")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Changes should occur in one place.")]
        [SuppressMessage("Microsoft.Style", "IDE0060:RemoveUnusedParameter", Justification = "RemoveUnusedParameter")]
        public static readonly DependencyProperty UnitsProperty =
            DependencyProperty.Register(
                "Units",
                typeof(string),
                typeof(NumericTextBox),
                new PropertyMetadata(string.Empty));

        /// <summary>
        /// The use fallback value flag for number representation.
        /// </summary>
        /// <remarks>If set then the Control Value will set to the FallbackValue if the entered value is not a valid number.</remarks>
        public bool UseFallbackValue
        {
            get => (bool)GetValue(UseFallbackValueProperty);
            set => SetValue(UseFallbackValueProperty, value);
        }

        /// <summary>
        /// Register the UseFallbackValue property as a DependencyProperty.
        /// Affects: IsValid, Error message.
        /// </summary>
        /// <remarks>You do not need to call this method.</remarks>
        [SuppressMessage("Maintainability", "CA1502: Avoid excessive complexity", Justification = "Code required to cover possible scenarios.")]
        [SuppressMessage("Microsoft.Style", "IDE0060:RemoveUnusedParameter", Justification = "RemoveUnusedParameter")]
        public static readonly DependencyProperty UseFallbackValueProperty =
            DependencyProperty.Register(
                "UseFallbackValue",
                typeof(bool),
                typeof(NumericTextBox),
                new PropertyMetadata(false, FallbackValuePropertyChanged));

        /// <summary>
        /// The fallback value to use if the Value is invalid.
        /// (Used only when the UseFallback flag is true).
        /// </summary>
        /// <remarks>If UseFallback is false then this Value is unused.</remarks>
        public double FallbackValue
        {
            get => (double)GetValue(FallbackValueProperty);
            set => SetValue(FallbackValueProperty, value);
        }

        /// <summary>
        /// Register the FallbackValue property as a DependencyProperty.
        /// </summary>
        /// <remarks>You do not need to call this method.</remarks>
        [SuppressMessage("Microsoft.Style", "IDE0060:RemoveUnusedParameter", Justification = "RemoveUnusedParameter")]
        public static readonly DependencyProperty FallbackValueProperty =
            DependencyProperty.Register(
                "FallbackValue",
                typeof(double),
                typeof(NumericTextBox),
                new PropertyMetadata(double.NaN, FallbackValuePropertyChanged));

        /// <summary>
        /// Handle the change to the FallbackValue property.
        /// </summary>
        /// <param name="d">The object the property is set on.</param>
        /// <param name="e">The property changed handler.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Changes should occur in one place.")]
        [SuppressMessage("Microsoft.Style", "IDE0060:RemoveUnusedParameter", Justification = "The argument e is required as it is the property changed handler.")]
        public static void FallbackValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Shared with UseFallbackValue. Both only revalidate, but while the text is invalid,
            // the coercion this triggers writes the new FallbackValue into Value at once.
            RevalidateCurrentText(d);
        }

        /// <summary>
        /// The return invalid value flag for number representation.
        /// </summary>
        /// <remarks>If set then the value is returned even if outside the valid value range.</remarks>
        public bool ReturnInvalidValue
        {
            get => (bool)GetValue(ReturnInvalidValueProperty);
            set => SetValue(ReturnInvalidValueProperty, value);
        }

        /// <summary>
        /// Register the ReturnInvalidValue property as a DependencyProperty.
        /// Affects: IsValid, Error message.
        /// </summary>
        /// <remarks>You do not need to call this method.</remarks>
        [SuppressMessage("Microsoft.Style", "IDE0060:RemoveUnusedParameter", Justification = "RemoveUnusedParameter")]
        public static readonly DependencyProperty ReturnInvalidValueProperty =
            DependencyProperty.Register(
                "ReturnInvalidValue",
                typeof(bool),
                typeof(NumericTextBox),
                new PropertyMetadata(false, ReturnInvalidValuePropertyChanged));

        /// <summary>
        /// Handle the change to the ReturnInvalidValue property.
        /// </summary>
        /// <param name="d">The object the property is set on.</param>
        /// <param name="e">The property changed handler.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Changes should occur in one place.")]
        [SuppressMessage("Microsoft.Style", "IDE0060:RemoveUnusedParameter", Justification = "The argument e is required as it is the property changed handler.")]
        public static void ReturnInvalidValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RevalidateCurrentText(d);
        }

        /// <summary>
        /// The is flexible decimal places.
        /// </summary>
        /// <remarks>If set then the displayed values will maintain as many decimal places when not editing - whilst still editing (after a character more decimal places than DecimalPlaces will be allowed).</remarks>
        public bool IsFlexibleDecimalPlaces
        {
            get => (bool)GetValue(IsFlexibleDecimalPlacesProperty);
            set => SetValue(IsFlexibleDecimalPlacesProperty, value);
        }

        /// <summary>
        /// Register the IsFlexibleDecimalPlaces property as a DependencyProperty.
        /// Affects: Text.
        /// </summary>
        /// <remarks>You do not need to call this method.</remarks>
        [SuppressMessage("Microsoft.Style", "IDE0060:RemoveUnusedParameter", Justification = "RemoveUnusedParameter")]
        public static readonly DependencyProperty IsFlexibleDecimalPlacesProperty =
            DependencyProperty.Register(
                "IsFlexibleDecimalPlaces",
                typeof(bool),
                typeof(NumericTextBox),
                new PropertyMetadata(false, IsFlexibleDecimalPlacesPropertyChanged));

        /// <summary>
        /// Handle the change to the IsFlexibleDecimalPlaces property.
        /// </summary>
        /// <param name="d">The object the property is set on.</param>
        /// <param name="e">The property changed handler.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Changes should occur in one place.")]
        [SuppressMessage("Microsoft.Style", "IDE0060:RemoveUnusedParameter", Justification = "The argument e is required as it is the property changed handler.")]
        public static void IsFlexibleDecimalPlacesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Forced, so the text is reformatted even when Value equals FallbackValue.
            SetInternalTextValue(d, true);
            RevalidateCurrentText(d);
        }
        #endregion

        #region Public events
        /// <summary>
        /// Register the IsValidChanged routed event.
        /// </summary>
        public static readonly RoutedEvent IsValidChangedEvent =
            EventManager.RegisterRoutedEvent(
                "IsValidChanged",
                RoutingStrategy.Bubble,
                typeof(EventHandler<IsValidPropertyChangedEventArgs>),
                typeof(NumericTextBox));

        /// <summary>
        /// Event raised when the IsValid property is changed.
        /// </summary>
        public event EventHandler<IsValidPropertyChangedEventArgs>? IsValidChanged
        {
            add
            {
                AddHandler(IsValidChangedEvent, value);
            }

            remove
            {
                RemoveHandler(IsValidChangedEvent, value);
            }
        }
        #endregion

        #region Constructor
        public NumericTextBox()
        {
            InitializeComponent();

            // The Loaded and paste handlers are attached only at run time. In the designer the
            // text keeps its initial literal and pastes are not filtered.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                loadedEventHandler = NumericTextBox_Loaded;
                Loaded += loadedEventHandler;

                DataObject.AddPastingHandler(this, NumericTextBox_OnPaste);
            }
        }

        /// <summary>
        /// The normal constructor runs first, so the Loaded and paste handlers are attached. The
        /// flag is then set so formatting and validation work without a visual tree.
        /// </summary>
        internal NumericTextBox(bool enableTest)
            : this()
        {
            isLoadedLocal = enableTest;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The internally represented string number in the control.
        /// </summary>
        [SuppressMessage("Design", "CA1056: URI-like properties should not be strings", Justification = "Not a URI.")]
        public string InternalText
        {
            get => internalText;

            set
            {
                // The equality check stops a repeated PropertyChanged, which would rerun
                // validation and the Value write-back.
                if (internalText == value)
                {
                    return;
                }

                internalText = value;
                // PropertyChanged makes the XAML binding re-read the text and query the indexer
                // for errors.
                OnPropertyChanged(nameof(InternalText));
                // Text is read-only and never set directly. Re-coercing is the only way it follows
                // InternalText, because CooerceTextProperty returns InternalText whatever the base
                // value.
                CoerceValue(TextProperty.DependencyProperty);
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Reset the displayed text value to the value currently in Value.
        /// </summary>
        public void ResetTextValue()
        {
            SetInternalTextValue(this, true);
        }
        #endregion

        #region Notification of property changes
        /// <summary>
        /// Notify that a property has changed.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Notify that a property has changed.
        /// </summary>
        /// <param name="args">The property changed event arguments.</param>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            PropertyChanged?.Invoke(this, args);
        }

        /// <summary>
        /// Notify that a property has changed.
        /// </summary>
        /// <param name="propertyName">The name of the property that has changed.</param>
        protected void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// Handle changes to the loaded state for proper default values representation.
        /// </summary>
        /// <param name="sender">The object we are handling the event for.</param>
        /// <param name="e">The routed event arguments.</param>
        private void NumericTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            // set local loaded flag
            isLoadedLocal = true;

            // Forced, so the first display reflects Value even when it equals FallbackValue.
            // PropertyChanged is raised even if the text did not change, because every validation
            // before this point was coerced to false.
            SetInternalTextValue(this, true);
            OnPropertyChanged(nameof(InternalText));

            // Detaching means the forced formatting happens on the first load only; later reloads
            // keep the current text.
            Loaded -= loadedEventHandler;
        }
        #endregion

        #region Helper methods
        /// <summary>
        /// Get the number style.
        /// </summary>
        /// <param name="decimalPlaces">The decimal places to consider.</param>
        /// <param name="isFlexibleDecimalPlaces">Whether the control is flexible or not.</param>
        /// <returns>The number style.</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Default validation is suitable.")]
        private static NumberStyles GetNumberStyle(int decimalPlaces, bool isFlexibleDecimalPlaces)
        {
            // With 0 places and flexible places off, AllowDecimalPoint is left out, so "2.0" does
            // not parse and counts as invalid. Neither style includes AllowThousands, so text
            // containing the group separator does not parse.
            return decimalPlaces != 0 || isFlexibleDecimalPlaces
                ? NumberStyles.Float
                : NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowExponent;
        }

        /// <summary>
        /// Sets the MaxLength property from MinValue, MaxValue and DecimalPlaces properties.
        /// </summary>
        /// <remarks>Strives for the minimum MaxLength possible.</remarks>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "One place is better than spread over multiple methods.")]
        private static void SetMaxLength(DependencyObject d)
        {
            // get the dependency properties for values to use in determining max length - to ensure user can always enter the longest valid number
            var maxValue = (double)d.GetValue(MaxValueProperty);
            var minValue = (double)d.GetValue(MinValueProperty);
            var decimalPlaces = (int)d.GetValue(DecimalPlacesProperty);

            // get the min and max lengths specified by the min and max values (both including negative sign if required)
            var maxValueLength = maxValue.ToString("0.#", CultureInfo.InvariantCulture).Length;
            var minValueLength = minValue.ToString("0.#", CultureInfo.InvariantCulture).Length;
            var decimalLength = maxValueLength > minValueLength ? maxValueLength : minValueLength;

            // decimal places specified in control
            if (decimalPlaces == 0)
            {
                d.SetValue(MaxLengthProperty, decimalLength);
            }
            else
            {
                // if decimal then we take into account the number of decimal place digits and the decimal separator
                d.SetValue(MaxLengthProperty, decimalLength + NumberFormatInfo.CurrentInfo.NumberDecimalSeparator.Length + decimalPlaces);
            }
        }

        /// <summary>
        /// Set the internal InternalText from the Value and decimal places and all associated values.
        /// </summary>
        /// <param name="d">The DependencyObject on which this property will be attached.</param>
        /// <param name="forceUpdate">
        /// If false, update the internalText only if fallback value is not enabled.
        /// otherwise update the internalText even if fallback value is enabled.
        /// </param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "See SuppressMessage.")]
        private static void SetInternalTextValue(DependencyObject d, bool forceUpdate)
        {
            if (d is not NumericTextBox control)
            {
                return;
            }

            // Nothing is formatted before Loaded; the Loaded handler then forces the first
            // formatting from Value.
            if (!control.isLoadedLocal)
            {
                return;
            }

            var value = control.Value;
            // Unless forced, a Value equal to FallbackValue leaves the text as typed, so the entry
            // that caused the fallback is not replaced. NaN never matches here, so a NaN fallback
            // never takes this branch.
            if (control.UseFallbackValue && !forceUpdate && value == control.FallbackValue)
            {
                return;
            }
            else
            {
                string numberFormat;

                if (control.FixedPrecisionDisplay && !control.IsFlexibleDecimalPlaces)
                {
                    // "F" pads or rounds to exactly DecimalPlaces and ignores SignificantDigits,
                    // e.g. 2.5 with 2 places shows "2.50".
                    numberFormat = string.Format(CultureInfo.InvariantCulture, "F{0}", control.DecimalPlaces);
                }
                else
                {
                    if (!control.IsFlexibleDecimalPlaces)
                    {
                        // Math.Round rounds midpoints to even by default, e.g. 2.125 with 2 places
                        // gives 2.12. With flexible places there is no rounding, so every stored
                        // digit shows.
                        value = Math.Round(value, control.DecimalPlaces);
                    }

                    // Use significant digits where specified.
                    numberFormat = control.SignificantDigits > 0
                        ? string.Format(CultureInfo.InvariantCulture, "G{0}", control.SignificantDigits)
                        : "G";
                }

                // The format string is built with the invariant culture, but the number uses the
                // current culture, so its separator matches parsing. "G" drops trailing zeros,
                // e.g. 2.50 shows "2.5". SignificantDigits 3 turns 1234.5 into "1.23E+03". 'e' and
                // 'E' are accepted input characters, so such text can be edited and parsed back.
                var stringValue = value.ToString(numberFormat, CultureInfo.CurrentCulture);
                if (stringValue != control.InternalText)
                {
                    control.InternalText = stringValue;
                }
            }
        }

        /// <summary>
        /// Method invoked when a change is made that affects the validity of the current text.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Changes should occur in one place.")]
        private static void RevalidateCurrentText(DependencyObject d)
        {
            if (d is NumericTextBox ntb)
            {
                // Raising PropertyChanged without changing the text makes the binding re-read it
                // and query the indexer again. IsValid is then recomputed under the new limits or
                // flags, and Value may be written again.
                ntb.OnPropertyChanged(nameof(InternalText));
            }
        }

        /// <summary>
        /// Check the the value has the correct number of decimal places.
        /// </summary>
        /// <param name="text">The text represention of the value.</param>
        /// <param name="decimalPlaces">The number of decimal places.</param>
        /// <returns>True if valid, otherwise false.</returns>
        private static bool IsValidNumberOfDecimalPlaces(string text, int decimalPlaces)
        {
            // When DecimalPlaces is 0, the integer-only style is used, so "1.5" fails to parse and
            // returns false. decimal.TryParse also fails beyond the decimal range (about ±7.9e28),
            // so such text is reported as having wrong places.
            if (decimal.TryParse(text, GetNumberStyle(decimalPlaces, false), CultureInfo.CurrentCulture, out decimal value))
            {
                // this value (unrounded) from text
                var text1 = value.ToString(CultureInfo.InvariantCulture);

                // this is okay unless rounding makes the value different
                var text2 = decimal.Round(value, decimalPlaces).ToString(CultureInfo.InvariantCulture);

                // Rounding reduces the scale, so trailing zeros count as places. With 2 places,
                // "1.25" passes. "1.255" becomes 1.26 and fails. "1.230" becomes 1.23 and also
                // fails.
                return string.Equals(text1, text2, StringComparison.Ordinal);
            }

            return false;
        }

        [SuppressMessage("Miscellaneous Maintenance", "RCS1123:Add parentheses when necessary", Justification = "Parentheses only for integer comparison, otherwise unnecessary.")]
        private void NumericTextBox_OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            var isText = e.SourceDataObject.GetDataPresent(DataFormats.Text, true);
            if (isText)
            {
                // filter out invalid characters
                var clipboardText = e.SourceDataObject.GetData(DataFormats.Text) as string;

                // Only accepted characters survive, in their order. With '.' and ',' as
                // separators, "1,234.5 kg" pastes as "1,234.5". Position and count are not
                // checked; parsing decides validity afterwards.
                var data = new DataObject(DataFormats.Text, GetValidNumericText(clipboardText));
                e.DataObject = data;
            }
        }

        private void NumericTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // if invalid character, cancel entry
            e.Handled = string.IsNullOrEmpty(GetValidNumericText(e.Text));
            OnPreviewTextInput(e);
        }

        private static string GetValidCharacters()
        {
            var validCharacters = new StringBuilder();
            // Computed once when the type is first used, so later culture changes are not picked
            // up. Digits are checked separately.
            validCharacters.Append(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
            validCharacters.Append(NumberFormatInfo.CurrentInfo.NegativeSign);
            validCharacters.Append(NumberFormatInfo.CurrentInfo.PositiveSign);
            validCharacters.Append(NumberFormatInfo.CurrentInfo.NumberGroupSeparator);
            validCharacters.Append('e');
            validCharacters.Append('E');
            return validCharacters.ToString();
        }

        private static bool IsCharValidNumeric(char c)
        {
            // char.IsDigit accepts any Unicode decimal digit, not only ASCII 0-9.
            return char.IsDigit(c) || ValidCharacters.Contains(c);
        }

        private static string GetValidNumericText(string str)
        {
            var charactersToKeep = str.Where(c => IsCharValidNumeric(c));
            return string.Concat(charactersToKeep);
        }

        private void NumericTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
            {
                return;
            }

            if (sender is NumericTextBox ntb)
            {
                // Value's default UpdateSourceTrigger is PropertyChanged, so Enter only matters
                // for bindings that defer the write, such as Explicit. The handler is attached on
                // this control in XAML, so sender is this control. The expression is null when
                // Value is unbound.
                var bindingExpression = ntb.GetBindingExpression(ValueProperty);
                bindingExpression?.UpdateSource();
            }
        }
        #endregion

        #region Overridden Default Representation
        /// <summary>
        /// Register the Error property as a DependencyProperty.
        /// </summary>
        /// <remarks>You do not need to call this method.</remarks>
        [SuppressMessage("Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Code required to cover possible scenarios.")]
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Cannot make any change here - not affected by this.")]
        [SuppressMessage("Microsoft.Style", "IDE0060:RemoveUnusedParameter", Justification = "RemoveUnusedParameter")]
        public static readonly DependencyProperty ErrorProperty =
            DependencyProperty.Register(
                "Error",
                typeof(string),
                typeof(NumericTextBox),
                new PropertyMetadata(string.Empty));

        /// <summary>
        /// Gets or sets the Error.
        /// </summary>
        /// <remarks>Read-write IErrorText.Error.</remarks>
        public string Error
        {
            get => (string)GetValue(ErrorProperty);
            set => SetValue(ErrorProperty, value);
        }

        /// <summary>
        /// Override of IDataErrorInfo[string].
        /// </summary>
        /// <remarks>Read-only IDataErrorInfo[string].</remarks>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Changes should occur in one place.")]
        [SuppressMessage("Miscellaneous", "RCS1197:Optimize StringBuilder.Append/AppendLine call.", Justification = "Improves readability")]
        [SuppressMessage("Miscellaneous Localizability", "RCS1036:Remove redundant empty line.", Justification = "Removes redundant.")]
        public string? this[string columnName]
        {
            get
            {
                // Returns no error before IsInitialized, so validation during XAML loading reports
                // nothing.
                if (!IsInitialized)
                {
                    return null;
                }

                // Only InternalText is validated; every other name returns null.
                if (columnName == nameof(InternalText))
                {
                    // Coercing IsValid here is what moves typed text into Value. Because of
                    // ValidatesOnDataErrors, the XAML binding queries this indexer on every
                    // keystroke. The coercion callback then writes Value or FallbackValue as a
                    // side effect. Without this call, Value never follows the text.
                    CoerceValue(IsValidProperty.DependencyProperty);

                    // Before Loaded, IsValid is coerced to false, so once initialized, any text
                    // gets an error message.
                    if (!IsValid)
                    {
                        // string not a recognised number or out of range error - either provide a message or create one
                        if (!string.IsNullOrEmpty(Error))
                        {
                            // A non-empty Error replaces the generated message entirely, including
                            // the decimal-places note.
                            return Error;
                        }

                        // get the units and create the error string using them
                        var units = Units ?? string.Empty;
                        string message;

                        // Limits equal to the extremes count as unset, whether defaulted or set
                        // explicitly.
                        if (MinValue == DefaultMinValue && MaxValue == DefaultMaxValue)
                        {
                            // there are no limits on the values - so this means the only problem is with the incorrect number
                            message = NORVOLOR.Mustang.Controls.Properties.Resources.NumericTextBoxErrorMessageNoLimits;
                        }
                        else
                        {
                            // The limits shown are those reachable with DecimalPlaces digits. For
                            // example, MinValue 0.123 and MaxValue 9.999 with 2 places show as
                            // 0.13 and 9.99.
                            var factor = Math.Pow(10, DecimalPlaces);
                            var minValue = Math.Ceiling(MinValue * factor) / factor;
                            var maxValue = Math.Floor(MaxValue * factor) / factor;

                            // Multiplying an extreme limit by factor overflows to infinity (e.g.
                            // double.MaxValue * 100), so the raw limit is shown instead.
                            if (double.IsNaN(minValue) || double.IsInfinity(minValue))
                            {
                                minValue = MinValue;
                            }

                            if (double.IsNaN(maxValue) || double.IsInfinity(maxValue))
                            {
                                maxValue = MaxValue;
                            }

                            // either unset value or a complete message
                            if (MinValue == double.MinValue)
                            {
                                // work out the maximum value
                                message = string.Format(
                                CultureInfo.CurrentCulture,
                                NORVOLOR.Mustang.Controls.Properties.Resources.NumericTextBoxErrorMessageNoLowerLimit,
                                maxValue,
                                units);
                            }
                            else if (MaxValue == DefaultMaxValue)
                            {
                                // work out the minimum value
                                message = string.Format(
                                CultureInfo.CurrentCulture,
                                NORVOLOR.Mustang.Controls.Properties.Resources.NumericTextBoxErrorMessageNoUpperLimit,
                                minValue,
                                units);
                            }
                            else
                            {
                                message = string.Format(
                                CultureInfo.CurrentCulture,
                                NORVOLOR.Mustang.Controls.Properties.Resources.NumericTextBoxErrorMessage,
                                minValue,
                                units,
                                maxValue,
                                units);
                            }
                        }

                        // decimal places message if only checking when not flexible
                        if (!IsFlexibleDecimalPlaces && !IsValidNumberOfDecimalPlaces(InternalText, this.DecimalPlaces))
                        {
                            // Appended after the range message, so "1.234" with 2 places reports
                            // both parts even when it is in range.
                            message += string.Format(
                                CultureInfo.CurrentCulture,
                                NORVOLOR.Mustang.Controls.Properties.Resources.NumericTextBoxValidDecimalPlaces,
                                this.DecimalPlaces);
                        }

                        return message;
                    }
                }

                return null;
            }
        }
        #endregion
    }
}
