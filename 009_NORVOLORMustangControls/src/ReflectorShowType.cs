/*
 * Ways to draw a reflector: not at all, solid, edge lines, or centre line.
 */
namespace NORVOLOR.Mustang.Controls
{
    public enum ReflectorShowType
    {
        None,
        Solid,
        EdgeLines,
        CenterLine
    }
}
