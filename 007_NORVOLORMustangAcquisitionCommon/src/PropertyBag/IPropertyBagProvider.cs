/*
 * Exposes one property bag for any type that holds one.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag
{
    public interface IPropertyBagProvider
    {
        IPropertyBag PropertyBag { get; }
    }
}
