/*
 * Reflection helpers for enums. They read a value's DisplayAttribute name, list an enum's values
 * with display names while leaving out those marked IgnoreDataMember, fetch any attribute from a
 * value's member, and split a combined flags value into its single-bit members.
 * GetAllValuesAndDisplayNames builds on DisplayName and GetAttribute. GetIndividualFlags collects
 * the single-bit values through GetFlagValues, then passes them to GetFlags to decompose the
 * value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.Runtime.Serialization;
using System.Linq;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Helpers
{
    public static class EnumHelpers
    {
        /// <summary>
        /// Pairs a boxed enum value with the text to show for it; both are fixed at construction.
        /// </summary>
        public class EnumValueDisplayName
        {
            public EnumValueDisplayName(Enum value, string displayName)
            {
                Value = value;
                DisplayName = displayName;
            }

            public Enum Value { get; }
            public string DisplayName { get; }
        }

        /// <summary>
        /// Gets a string containing the display name of an enum value.
        /// </summary>
        /// <param name="value">The enum value.</param>
        /// <returns>The string containing the enum's display name.</returns>
        public static string DisplayName(this Enum value)
        {
            Type type = value.GetType();
            var fi = type.GetField(value.ToString());

            var attributes = fi.GetCustomAttributes(typeof(DisplayAttribute), false);

            // Only the first DisplayAttribute found is used; without one, the enum's own member
            // name is returned.
            if (attributes.Any())
            {
                return (attributes.First() as DisplayAttribute).Name;
            }
            else
            {
                return value.ToString();
            }
        }

        public static IEnumerable<EnumValueDisplayName> GetAllValuesAndDisplayNames(Type type)
        {
            if (!type.IsEnum)
            {
                throw new ArgumentException("type must be an enum");
            }

            var result = new System.Collections.ObjectModel.Collection<EnumValueDisplayName>();

            // Values are added in the order Enum.GetValues returns them, skipping any whose member
            // carries IgnoreDataMember.
            foreach (Enum enumValue in Enum.GetValues(type))
            {
                if (enumValue.GetAttribute<IgnoreDataMemberAttribute>() == null)
                {
                    result.Add(new EnumValueDisplayName(enumValue, enumValue.DisplayName()));
                }
            }

            return result;
        }

        /// <summary>
        /// Finds the member named by the value's ToString text and returns its TAttribute, or null
        /// when the member has none.
        /// </summary>
        public static TAttribute GetAttribute<TAttribute>(this Enum enumValue)
            where TAttribute : Attribute
        {
            return enumValue.GetType()
                            .GetMember(enumValue.ToString())
                            .First()
                            .GetCustomAttribute<TAttribute>();
        }


        /// <summary>
        /// Returns all flags present in a given value.
        /// </summary>
        /// <typeparam name="T">The enum type to operate on.</typeparam>
        /// <param name="value">The (combined) enum value.</param>
        /// <returns>The flags which are present in value.</returns>
        public static IEnumerable<T> GetIndividualFlags<T>(this T value)
        {
            return GetFlags(value, GetFlagValues<T>(value.GetType()).ToArray());
        }

        /// <summary>
        /// Walks the candidates from the highest index down, taking each one whose bits are all
        /// still set in remaining and clearing those bits. Leftover bits mean the value cannot be
        /// built from the candidates, so an empty sequence is returned. A nonzero value yields the
        /// taken flags in ascending order. Example: candidates 1, 2, 4 and value 5 take 4, then 1,
        /// leave 0, and return 1 then 4.
        /// </summary>
        private static IEnumerable<T> GetFlags<T>(T value, T[] values)
        {
            var pureFlags = new List<T>();
            var remaining = Convert.ToUInt64(value);
            for (int i = values.Length - 1; i >= 0; i--)
            {
                var currentFlagValue = Convert.ToUInt64(values[i]);
                // A zero candidate fits inside every value, so without this stop it would always
                // be added.
                if (i == 0 && currentFlagValue == 0L)
                {
                    break;
                }

                if ((remaining & currentFlagValue) == currentFlagValue)
                {
                    pureFlags.Add(values[i]);
                    remaining -= currentFlagValue;
                }
            }

            if (remaining != 0L)
            {
                return Enumerable.Empty<T>();
            }

            if (Convert.ToUInt64(value) != 0L)
            {
                return pureFlags.AsEnumerable().Reverse();
            }

            // Reached only for a zero value: the first candidate is returned when it is itself
            // zero, otherwise the result is empty.
            if (remaining == Convert.ToUInt64(value) && values.Length > 0 && Convert.ToUInt64(values[0]) == 0L)
            {
                return values.Take(1);
            }

            return Enumerable.Empty<T>();
        }

        /// <summary>
        /// Keeps only values that are a single power of two. flag doubles until it reaches or
        /// passes bits, and a value is yielded only when flag lands on it exactly; for 1, 2, 3, 4
        /// the value 3 is skipped because flag jumps from 2 to 4. flag is never reset, which relies
        /// on Enum.GetValues returning values sorted by unsigned magnitude.
        /// </summary>
        private static IEnumerable<T> GetFlagValues<T>(Type enumType)
        {
            ulong flag = 0x1;
            foreach (var value in Enum.GetValues(enumType).Cast<T>())
            {
                var bits = Convert.ToUInt64(value);
                if (bits == 0L)
                {
                    continue; // skip the zero value
                }

                while (flag < bits)
                {
                    flag <<= 1;
                }

                if (flag == bits)
                {
                    yield return value;
                }
            }
        }
    }
}
