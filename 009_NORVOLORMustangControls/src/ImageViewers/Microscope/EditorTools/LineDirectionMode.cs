/*
 * Line direction choice: free-form, or fixed along X or Y.
 */
namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools
{

    public enum LineDirectionMode
    {
        FreeForm = 0,
        X = 1,
        Y = 2
    }
}
