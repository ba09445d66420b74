/*
 * Imaging counterpart of the Ed builder with nothing wired in. Its identifier map is empty, so no
 * imaging word decodes to a specific item, and SetProperty_Imaging returns false for every
 * property.
 */
using System;
using System.Collections.Generic;

using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Imaging;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ParameterList.Imaging
{
    internal static class ParameterListBuilder_Imaging
    {
        internal readonly static Dictionary<byte, Func<uint, ParameterListItem>> ParameterListMap = new Dictionary<byte, Func<uint, ParameterListItem>>()
        {
        };

        internal static bool SetProperty_Imaging(ImagingPropertyId propertyId, object propertyValue, ParameterListPropertySet workingPropertySet)
        {
            return false;
        }
    }
}
