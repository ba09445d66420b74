/*
 * Pole figure display modes; ContouredData is an alias for Contoured2D.
 */
namespace NORVOLOR.Mustang.Controls
{
    public enum PoleFigureDataDisplayMode
    {
        Contoured2D,
        ContouredData = Contoured2D,
        Scattered
    }
}
