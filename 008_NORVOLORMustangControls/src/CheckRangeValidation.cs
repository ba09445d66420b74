/*
 * Checks that a bound string parses as a double within Minimum and Maximum, both inclusive,
 * testing in order: string type, emptiness, number format, then each bound, and returning a failed
 * result with a message at the first check that fails.
 */
using System;
using System.Windows.Controls;

namespace NORVOLOR.Mustang.Controls
{
    public class CheckRangeValidation : ValidationRule
    {
        public double Minimum { get; set; }
        public double Maximum { get; set; }

        public override ValidationResult Validate(Object value, System.Globalization.CultureInfo cultureInfo)
        {
            if (value.GetType() != typeof(String)) { return new ValidationResult(false, "Type Mismatch."); }

            String val = value as String;
            if (String.IsNullOrEmpty(val)) { return new ValidationResult(false, "Value is null or empty"); }

            double res;
            // The overload without a format provider parses with the current culture's number
            // format, not the cultureInfo argument.
            if (!double.TryParse(val, out res)) { return new ValidationResult(false, "Incorrect format"); }
            if (res < Minimum) { return new ValidationResult(false, "Value out of range (too small)."); }
            if (res > Maximum) { return new ValidationResult(false, "Value out of range (too big)."); }
            return new ValidationResult(true, null);
        }
    }
}
