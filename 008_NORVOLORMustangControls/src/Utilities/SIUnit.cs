using System;
using System.Globalization;
using System.Linq;

namespace NORVOLOR.Mustang.Controls.Utilities
{
    /// <summary>
    /// Represents a SI Unit with special formatting abilities.
    /// </summary>
    public sealed class SIUnit
    {
        /// <summary>
        /// Originally the unit in metres
        /// </summary>
        public static readonly SIUnit Metre = new SIUnit("m");

        /// <summary>
        /// Originally the unit in square metres
        /// </summary>
        public static readonly SIUnit MetreSquared = new SIUnit("m", UnitDimension.TwoDimension);

        /// <summary>
        /// Originally the unit in grams
        /// </summary>
        public static readonly SIUnit Gram = new SIUnit("g");

        /// <summary>
        /// Originally the unit in seconds
        /// </summary>
        public static readonly SIUnit Second = new SIUnit("s");

        /// <summary>
        /// Originally the unit in amperes
        /// </summary>
        public static readonly SIUnit Ampere = new SIUnit("A");

        /// <summary>
        /// Originally the unit in kelvins
        /// </summary>
        public static readonly SIUnit Kelvin = new SIUnit("K");

        /// <summary>
        /// Originally the unit in moles
        /// </summary>
        public static readonly SIUnit Mole = new SIUnit("mol");

        /// <summary>
        /// Originally the unit in candelas
        /// </summary>
        public static readonly SIUnit Candela = new SIUnit("cd");

        /// <summary>
        /// Symbol used to as identifier for the unit
        /// </summary>
        public string Symbol { get; private set; }

        /// <summary>
        /// Gets/sets the prefix that's used as prefix when the value is 0.
        /// </summary>
        public string DefaultPrefix { get; private set; }

        /// <summary>
        /// Gets/sets the max value that the value will have when being formatted, that is applied for 1D-units.
        /// </summary>
        public int MaxDisplayValue { get; private set; }

        /// <summary>
        /// Gets/sets the dimension of the units (1D or 2D).
        /// </summary>
        public UnitDimension Dimension { get; private set; }

        /// <summary>
        /// Gets/sets the number of decimal places that will be round up the value to.
        /// </summary>
        public int DecimalPlaces { get; private set; }

        /// <summary>
        /// Creates a new SIUnit instance with linear dimension (1D) and no prefix.
        /// </summary>
        /// <param name="symbol">Symbol for the SI unit, e.g. "m" for meter</param>
        public SIUnit(string symbol) : this(symbol, UnitDimension.Linear, string.Empty) { }

        /// <summary>
        /// Creates a new SIUnit instance with linear dimension (1D).
        /// </summary>
        /// <param name="symbol">Symbol for the SI unit, e.g. "m" for meter</param>
        /// <param name="prefix">SI prefix that will be used if the value is 0</param>
        public SIUnit(string symbol, string prefix) : this(symbol, UnitDimension.Linear, prefix) { }

        /// <summary>
        /// Creates a new SIUnit instance.
        /// </summary>
        /// <param name="symbol">Symbol for the SI unit, e.g. "m" for meter</param>
        /// <param name="dimension">Dimension of the SI unit</param>
        private SIUnit(string symbol, UnitDimension dimension) : this(symbol, dimension, string.Empty) { }

        /// <summary>
        /// Creates a new SIUnit instance.
        /// </summary>
        /// <param name="symbol">Symbol for the SI unit, e.g. "m" for meter</param>
        /// <param name="dimension">Dimension of the SI unit</param>
        /// <param name="prefix">SI prefix that will be used if the value is 0</param>
        private SIUnit(string symbol, UnitDimension dimension, string prefix)
        {
            // Linear units round to 2 decimal places by default and square units to 4;
            // FormatWithDecimalPrecision overrides this for a single call.
            Symbol = symbol;
            Dimension = dimension;
            DefaultPrefix = prefix;
            DecimalPlaces = Dimension == UnitDimension.Linear ? 2 : 4;
        }

        /// <summary>
        /// Gets the string representation of the unit using it's symbol.
        /// </summary>
        /// <returns>Symbol of the unit</returns>
        public override string ToString()
        {
            return Symbol;
        }

        /// <summary>
        /// Formats the value according to the unit.
        /// </summary>
        /// <param name="value">Value to format</param>
        /// <returns>Formatted value with unit string</returns>
        public string Format(double value)
        {
            return Format(value, CultureInfo.CurrentCulture);
        }

        public string Format(double value, IFormatProvider provider)
        {
            // MaxDisplayValue is stored on the instance, so each Format overload sets it before
            // formatting. A value of 0 disables the move to the next prefix.
            MaxDisplayValue = 0; // bypass max display
            return FormatValue(value, provider);
        }

        public string Format(double value, IFormatProvider provider, int maxDisplayValue)
        {
            MaxDisplayValue = maxDisplayValue;
            return FormatValue(value, provider);
        }

        public string FormatWithDecimalPrecision(double value, IFormatProvider provider, int decimalPlaces)
        {
            MaxDisplayValue = 0; // bypass max display
            // DecimalPlaces is restored after the call, so later Format calls on the same
            // instance, including the shared static units, keep their own rounding.
            var previousDecimalPlaces = DecimalPlaces;
            DecimalPlaces = decimalPlaces;
            try
            {
                return FormatValueWithFixedPoint(value, provider);
            }
            finally
            {
                DecimalPlaces = previousDecimalPlaces;
            }
        }

        public string FormatWithDecimalPrecision(double value, IFormatProvider provider, int maxDisplayValue, int decimalPlaces)
        {
            MaxDisplayValue = maxDisplayValue;
            var previousDecimalPlaces = DecimalPlaces;
            DecimalPlaces = decimalPlaces;
            try
            {
                return FormatValueWithFixedPoint(value, provider);
            }
            finally
            {
                DecimalPlaces = previousDecimalPlaces;
            }
        }

        private string FormatValueWithFixedPoint(double value, IFormatProvider provider)
        {
            // Zero is handled before the prefix search, which would otherwise walk down to the
            // smallest prefix. Here the DefaultPrefix is printed instead of a computed one.
            if (value == 0)
            {
                return string.Format(provider, "{0} {1}{2}", value, DefaultPrefix, Symbol);
            }

            var displayValuePrefix = GetDisplayValueAndPrefix(value);
            var displayValue = displayValuePrefix.Item1;
            var prefix = displayValuePrefix.Item2;

            // The value has already been rounded to DecimalPlaces and is printed in full, with a
            // space before the prefix. For example, 1234 with Metre and 2 places gives "1.23 km".
            var format = "{0} {1}{2}";
            if (Dimension == UnitDimension.TwoDimension)
            {
                format += "²";
            }

            return string.Format(provider, format, displayValue, prefix.Symbol, Symbol);
        }

        private string FormatValue(double value, IFormatProvider provider)
        {
            if (value == 0)
            {
                return string.Format(provider, "{0} {1}{2}", value, DefaultPrefix, Symbol);
            }

            var displayValuePrefix = GetDisplayValueAndPrefix(value);
            var displayValue = displayValuePrefix.Item1;
            var prefix = displayValuePrefix.Item2;

            // These are significant-digit formats with no space before the prefix. 1234 m gives
            // "1.23km"; square values keep four significant digits instead of three.
            var format = Dimension == UnitDimension.TwoDimension ? "{0:G4}{1}{2}²" : "{0:G3}{1}{2}";
            return string.Format(provider, format, displayValue, prefix.Symbol, Symbol);
        }

        //Calls from the above two functions
        private Tuple<double, Prefix> GetDisplayValueAndPrefix(double value)
        {
            //First determine the prefix factor and prefix
            var prefixPosition = Prefix.StandardPrefixes.Length - 1;
            // The search walks down from the largest standard prefix to the first whose factor is
            // not above the value, so StandardPrefixes must stay in ascending order. Index 0 is
            // the floor for values below every factor.
            var prefix = Prefix.StandardPrefixes[prefixPosition];
            while (prefixPosition > 0 && prefix.GetFactor(Dimension) > Math.Abs(value))
            {
                prefix = Prefix.StandardPrefixes[--prefixPosition];
            }

            //Then calculate the display value by dividing with the factor
            var displayValue = value / prefix.GetFactor(Dimension);

            //For 2-Dimension, change prefix as soon as value is above 10 000
            if (Dimension == UnitDimension.TwoDimension)
            {
                // Square units move up one prefix once the display value exceeds 10 000. For
                // example, 50 000 m² becomes 0.05 km², because the square kilo factor is 1e6. The
                // length check keeps the index inside the array at the top prefix.
                if (Math.Abs(displayValue) > 10000 && prefixPosition != Prefix.StandardPrefixes.Length - 1)
                {
                    prefix = Prefix.StandardPrefixes[prefixPosition + 1];
                    displayValue = value / prefix.GetFactor(Dimension);
                }

                // Rounding happens here, before either output format is applied.
                displayValue = Math.Round(displayValue, DecimalPlaces);
            }
            else
            {
                // With a nonzero MaxDisplayValue, a linear value above the limit moves up one
                // prefix. For example, 800 m with a limit of 500 shows as 0.8 km. The length check
                // keeps the index inside the array.
                if (MaxDisplayValue != 0 && Math.Abs(displayValue) > MaxDisplayValue && prefixPosition != Prefix.StandardPrefixes.Length - 1)
                {
                    prefix = Prefix.StandardPrefixes[prefixPosition + 1];
                    displayValue = value / prefix.GetFactor(Dimension);
                }

                displayValue = Math.Round(displayValue, DecimalPlaces);
            }

            return new Tuple<double, Prefix>(displayValue, prefix);
        }

        /// <summary>
        /// Holds a prefix symbol together with its power of ten.
        /// </summary>
        private sealed class Prefix
        {
            public static readonly Prefix Yocto = new Prefix("y", -24);
            public static readonly Prefix Zepto = new Prefix("z", -21);
            public static readonly Prefix Atto = new Prefix("a", -18);
            public static readonly Prefix Femto = new Prefix("f", -15);
            public static readonly Prefix Pico = new Prefix("p", -12);
            public static readonly Prefix Nano = new Prefix("n", -9);
            public static readonly Prefix Micro = new Prefix("μ", -6);
            public static readonly Prefix Milli = new Prefix("m", -3);
            public static readonly Prefix Centi = new Prefix("c", -2);
            public static readonly Prefix Deci = new Prefix("d", -1);
            public static readonly Prefix None = new Prefix(string.Empty, 0);
            public static readonly Prefix Deca = new Prefix("da", 1);
            public static readonly Prefix Hecto = new Prefix("h", 2);
            public static readonly Prefix Kilo = new Prefix("k", 3);
            public static readonly Prefix Mega = new Prefix("M", 6);
            public static readonly Prefix Giga = new Prefix("G", 9);
            public static readonly Prefix Tera = new Prefix("T", 12);
            public static readonly Prefix Peta = new Prefix("P", 15);
            public static readonly Prefix Exa = new Prefix("E", 18);
            public static readonly Prefix Zetta = new Prefix("Z", 21);
            public static readonly Prefix Yotta = new Prefix("Y", 24);

            public static readonly Prefix[] AllPrefixes = new[]
            {
                Yocto, Zepto, Atto, Femto, Pico, Nano, Micro, Milli, Centi, Deci,
                None,
                Deca, Hecto, Kilo, Mega, Giga, Tera, Peta, Exa, Zetta, Yotta
            };

            /// <summary>
            /// Only powers divisible by three are kept, so centi, deci, deca and hecto never appear
            /// in output. The result keeps the ascending order of AllPrefixes.
            /// </summary>
            public static readonly Prefix[] StandardPrefixes = AllPrefixes.Where(p => p.FactorPower % 3 == 0).ToArray();

            public string Symbol { get; private set; }
            public int FactorPower { get; private set; }

            /// <summary>
            /// Square units square the factor: kilo is 1e3 for linear units and 1e6 for square
            /// units.
            /// </summary>
            public double GetFactor(UnitDimension dimensions)
            {
                if (dimensions == UnitDimension.Linear)
                {
                    return Math.Pow(10, FactorPower);
                }

                return Math.Pow(10, (FactorPower * 2));
            }

            private Prefix(string symbol, int factorPower)
            {
                if (symbol == null)
                {
                    throw new ArgumentNullException("symbol");
                }

                Symbol = symbol;
                FactorPower = factorPower;
            }

            public override string ToString()
            {
                return Symbol;
            }
        }
    }
}
