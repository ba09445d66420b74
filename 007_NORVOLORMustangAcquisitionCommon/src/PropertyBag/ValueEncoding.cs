/*
 * Unknown is member 0 and so the default; Json marks JSON text.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag
{
    public enum ValueEncoding
    {
        Unknown,

        None,

        Json
    }
}
