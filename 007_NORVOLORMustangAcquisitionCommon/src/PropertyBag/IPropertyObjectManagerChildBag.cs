namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag
{
    /// <summary>
    /// A manager whose property is a whole child bag.
    /// </summary>
    public interface IPropertyObjectManagerChildBag : IPropertyObjectManager, IPropertyObjectManagerWithPeerBag
    {
    }
}
