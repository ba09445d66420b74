/*
 * Internal lookup that maps a PropertyPath to the manager serving that property.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.PropertyObjectManagers
{
    internal interface IPropertyObjectManagerCollection
    {
        IPropertyObjectManager GetObjectManager(PropertyPath propertyPath);
    }
}
