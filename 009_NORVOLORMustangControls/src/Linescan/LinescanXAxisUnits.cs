/*
 * Selects whether the linescan X axis shows distance or points.
 */
namespace NORVOLOR.Mustang.Controls.Linescan
{
    public enum LinescanXAxisUnits
    {
        Distance,
        Points,
    }
}
