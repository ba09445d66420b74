namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag
{
    using System;

    /// <summary>
    /// Questions asked of a property's manager or information.
    /// </summary>
    public static class PropertyBagExtensions
    {
        /// <summary>Tells whether the property can be read.</summary>
        public static bool IsReadable(this IPropertyObjectManager manager)
        {
            return IsReadable(manager.PropertyObjectInfo);
        }

        /// <summary>Tells whether the property can be read.</summary>
        public static bool IsReadable(PropertyObjectInfo info)
        {
            return info.IsReadable();
        }

        /// <summary>Tells whether the property can be written.</summary>
        public static bool IsWritable(this IPropertyObjectManager manager)
        {
            return manager.PropertyObjectInfo.IsWritable();
        }

        /// <summary>Tells whether the property is a child bag.</summary>
        public static bool IsAChildBag(this IPropertyObjectManager manager)
        {
            return manager is IPropertyObjectManagerChildBag;
        }

        /// <summary>Tells whether the property lives in another bag.</summary>
        public static bool IsHavingPeerBag(IPropertyObjectManager manager)
        {
            return manager is IPropertyObjectManagerWithPeerBag;
        }

        /// <summary>Gives the reference of the bag the property lives in.</summary>
        public static Guid GetPeerId(IPropertyObjectManager manager)
        {
            return ((IPropertyObjectManagerWithPeerBag)manager).PeerBagReference;
        }
    }
}
