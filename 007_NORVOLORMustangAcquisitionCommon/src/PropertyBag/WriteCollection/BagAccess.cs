/*
 * Read is member 0, so it is the default value.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.WriteCollection
{
    public enum BagAccess
    {
        Read,
        
        Write
    }
}
