/*
 * Turns Ed properties into parameter-list items and provides the identifier-to-factory map for
 * decoding Ed words. Only PresetTime_s is handled: its boxed double is split into low, middle and
 * high word items, which are added to the working set in that order. ParameterListMap lets a
 * reader rebuild each of the three items from a raw word.
 */
using System;
using System.Collections.Generic;

using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ParameterList.Ed
{
    internal static class ParameterListBuilder_Ed
    {
        internal readonly static Dictionary<byte, Func<uint, ParameterListItem>> ParameterListMap = new Dictionary<byte, Func<uint, ParameterListItem>>()
        {
            [(byte)ParameterId_Ed.PresetTime_LowWord] = v => new ParameterListItem_Ed_PresetTimeLowWord(v),
            [(byte)ParameterId_Ed.PresetTime_MiddleWord] = v => new ParameterListItem_Ed_PresetTimeMiddleWord(v),
            [(byte)ParameterId_Ed.PresetTime_HighWord] = v => new ParameterListItem_Ed_PresetTimeHighWord(v),
        };
    
        /// <summary>
        /// Only a boxed double passes. A boxed int or float throws InvalidCastException even though
        /// it converts numerically, and null fails the test and then throws NullReferenceException
        /// when the message calls GetType.
        /// </summary>
        private static double ConvertToDoubleOrThrow(EdPropertyId propertyId, object propertyValue)
        {
            if (propertyValue is double)
            {
                var v = (double)propertyValue;
                return v;
            }

            throw new InvalidCastException($"Cannot cast propertyValue ({propertyId}) to double, " +
                $"propertyValue: {propertyValue}, type: {propertyValue.GetType()}");
        }

        private static void SetPresetTime_s(object propertyValue, ParameterListPropertySet workingPropertySet)
        {
            var presetTime_s = ConvertToDoubleOrThrow(EdPropertyId.PresetTime_s, propertyValue);

            workingPropertySet.Add(new ParameterListItem_Ed_PresetTimeLowWord(presetTime_s));
            workingPropertySet.Add(new ParameterListItem_Ed_PresetTimeMiddleWord(presetTime_s));
            workingPropertySet.Add(new ParameterListItem_Ed_PresetTimeHighWord(presetTime_s));
        }
        
        /// <summary>
        /// Returns false, and adds nothing, for every property other than PresetTime_s.
        /// </summary>
        internal static bool SetProperty_Ed(EdPropertyId propertyId, object propertyValue, ParameterListPropertySet workingPropertySet)
        {
            if (propertyId == EdPropertyId.PresetTime_s)
            {
                SetPresetTime_s(propertyValue, workingPropertySet);
            }
            else
            {
                return false;
            }

            return true;
        }
    }
}
