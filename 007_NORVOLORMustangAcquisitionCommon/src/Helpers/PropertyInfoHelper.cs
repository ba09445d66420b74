using System;
using System.Globalization;
using System.Reflection;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Helpers
{
    /// <summary>
    /// Helper class to simply set data values given a string, regardless of the underlying data type
    /// </summary>
    public static class PropertyInfoHelper
    {
        /// <summary>
        /// Method to set the value of a nominated property by name.
        /// </summary>
        /// <param name="parent">Object to have the property set on it.</param>
        /// <param name="propertyName">Name of the property value to set.</param>
        /// <param name="propertyValue">String representation of the value to set.</param>
        public static void SetProperty(Object parent, string propertyName, string propertyValue)
        {
            if (null == parent)
            {
                throw new System.ArgumentNullException("parent", "parent must be provided");
            }

            // Non-public instance properties are found too; a null propertyName throws from
            // GetProperty.
            var pi = parent.GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

            if (null == pi)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Property '{0}' not found in {1}", propertyName, parent.GetType().ToString()), "propertyName");
            }

            // For Nullable<T> the text is converted to T, because ChangeType cannot target a
            // Nullable type directly. A null or empty text is not mapped to null here.
            if (null != Nullable.GetUnderlyingType(pi.PropertyType))
            {
                Type underlyngType = Nullable.GetUnderlyingType(pi.PropertyType);
                if (underlyngType.IsEnum)
                {
                    // Enum names are matched case-insensitively; numeric text is accepted as the
                    // underlying value.
                    pi.SetValue(parent, Enum.Parse(underlyngType, propertyValue, true), null);
                    return;
                }

                pi.SetValue(parent, Convert.ChangeType(propertyValue, Nullable.GetUnderlyingType(pi.PropertyType), CultureInfo.InvariantCulture), null);

                return;
            }

            if (pi.PropertyType.IsEnum)
            {
                pi.SetValue(parent, Enum.Parse(pi.PropertyType, propertyValue, true), null);
                return;
            }

            // Parsed with the invariant culture, so decimals must use '.' whatever the machine
            // locale.
            pi.SetValue(parent, Convert.ChangeType(propertyValue, pi.PropertyType, CultureInfo.InvariantCulture), null);
        }
    }
}
