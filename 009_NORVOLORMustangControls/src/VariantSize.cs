/*
 * Size options for a variant view, from collapsed to large, plus a popup.
 */
namespace NORVOLOR.Mustang.Controls
{
    public enum VariantSize
    {
        Collapsed,
        Small,
        Medium,
        Large,
        Popup
    }
}
