namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.PropertyObjectManagers
{
    using System;
    using System.Reflection;
    using System.Threading;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;

    using log4net;
    using System.Linq;
    using System.Globalization;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Infrastructure;

    public class PropertyObjectManager
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly ILog logConsole = LogManager.GetLogger("Console");

        /// <summary>
        /// Shared by all managers; advanced only through Interlocked.Increment, so references stay
        /// unique across threads.
        /// </summary>
        private static long lastReference = 0L;

        /// <summary>
        /// Exposes the property object information for this specific property bag property
        /// </summary>
        public PropertyObjectInfo PropertyObjectInfo { get; protected set; }

        /// <summary>
        /// Generates the next global reference value for a message
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes", Justification = "Needs to be reworked! - will generate a sttic memember per TId")]
        public static long NextRef() { return Interlocked.Increment(ref lastReference); }

        /// <summary>
        /// A culture invariant method to return a string to be used internal JSON conversion processes - 'strings' coming from OEM packet data should not have quotes - they should however have quotes in JSON format
        /// </summary>
        internal static string ConvertStringToJSONString(string value)
        {
            string jvalue = value;
            // A null value, or a non-empty one not already wrapped in quotes, is encoded as JSON;
            // the text "null" and empty strings pass unchanged. For example, abc becomes a JSON
            // string while "abc" stays as it is.
            if (value == null || 0 < value.Length && ('"' != value[0] || '"' != value[value.Length - 1]) && value != "null")
            {
                jvalue = JsonHelper.ToJson(value);

                log.DebugFormat(CultureInfo.InvariantCulture, "ConvertStringToJSONString: value {0}", jvalue);
            }
            return jvalue;
        }

        /// <summary>
        /// A culture invariant convert function to return test into JSON objects
        /// </summary>
        internal static object ConvertFromJSON(string value, Type valueType, bool strictJSON = false)
        {
            object convertedValue = null;
            bool processed = false;

            log.DebugFormat(CultureInfo.InvariantCulture, "PropertyObjectManager: ConvertFromJSON, type: {0}, value: {1}, strictJSON: {2}", valueType, value, strictJSON);

            // Plain strings are quoted first so that text from packet data parses as a JSON
            // string; with strictJSON the caller must supply valid JSON.
            if (typeof(string) == valueType && !strictJSON)
            {
                value = PropertyObjectManager.ConvertStringToJSONString(value);
            }

            try
            {
                // first convert to package to convert possible integer or other JSON type value
                var package = NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Infrastructure.JsonHelper.FromJsonString<PropertyObject>(value);

                // The first attempt reads the text as a whole property object and converts its
                // Value; any failure falls through to the next attempt.
                convertedValue = Convert.ChangeType(package.Value, valueType, CultureInfo.InvariantCulture);
                if (convertedValue != null)
                    processed = true;
            }
            catch { }

            // if string is quoted, remove quotes and try direct convert action
            if (!processed && typeof(string) != valueType && !string.IsNullOrEmpty(value) && value.First() == '"' && value.Last() == '"')
            {
                // A quoted value is unwrapped to its inner text and parsed again as the target
                // type, so a value like "42" can become a number.
                try
                {
                    convertedValue = NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Infrastructure.JsonHelper.FromJsonString(
                                                                                (string)NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Infrastructure.JsonHelper.FromJsonString(value, typeof(string)),
                                                                                valueType);
                    processed = true;
                }
                catch { }
            }
            // if not processed yet, convert direct from JSON string to object - strings remain quoted
            if (!processed)
            {
                try
                {
                    // Direct parse to the target type; a string target keeps its quotes here.
                    convertedValue = NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Infrastructure.JsonHelper.FromJsonString(value, valueType);
                    processed = true;
                }
                catch { }

            }

            // last ditch - if enum based use parse
            if (!processed && valueType.IsEnum)
            {
                try
                {
                    // Enum names are matched without regard to case.
                    convertedValue = Enum.Parse(valueType, value, true);
                    processed = true;
                }
                catch { }
            }

            // A value no step could convert is logged to both loggers and thrown as out of range.
            if (!processed)
            {
                string error = string.Format(CultureInfo.InvariantCulture, "PropertyObjectManager.ConvertFromJSON: Deserialization to [{0}] failed for {1}", valueType, value);
                log.Error(error);
                logConsole.Error(error);
                throw new ArgumentOutOfRangeException("value", error);
            }

            return convertedValue;
        }

        /// <summary>
        /// A culture invariant convert function to return test into JSON objects
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily", Justification = "Unknown")]
        internal static object ConvertFromObject(object value, Type valueType)
        {
            log.DebugFormat(CultureInfo.InvariantCulture, "PropertyObjectManager: T ConvertFromObject T {0} value {1}", valueType, value);

            // A wrapped property object is unwrapped, so its inner value is what gets converted.
            PropertyObject package = value as PropertyObject;
            if (package != null)
            {
                value = package.Value;
            }
            object convertedValue;

            // A null value or one already of the target type is returned as it is, with no
            // conversion.
            if (value == null || valueType == value.GetType())
            {
                convertedValue = value;
            }
            else if (value is string)
            {
                // Strings go through the type's converter, using the invariant culture as below.
                convertedValue = TypeDescriptor.GetConverter(valueType).ConvertFromInvariantString((string)value);
            }
            else if (valueType.IsEnum)
            {
                convertedValue = Enum.Parse(valueType, value.ToString(), true);
            }
            else
            {
                // Other values go through Convert.ChangeType with the invariant culture, which
                // throws for types that do not implement IConvertible.
                convertedValue = Convert.ChangeType(value, valueType, CultureInfo.InvariantCulture);
            }

            return convertedValue;
        }
    }
}
