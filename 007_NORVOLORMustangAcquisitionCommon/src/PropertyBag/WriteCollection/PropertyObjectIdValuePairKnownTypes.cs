/*
 * Supplies the BeamControl types that data contract serialization must accept in
 * PropertyObjectIdValuePair's object-typed Value field.
 */
using System;
using System.Collections.Generic;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.WriteCollection
{
    internal class PropertyObjectIdValuePairKnownTypes
    {
        public static IEnumerable<Type> GetKnownTypes()
        {
            return new List<Type>
            {
                typeof(BeamControl.ScanLagConfiguration),
                typeof(BeamControl.MainsSyncMode)
            };
        }
    }
}
