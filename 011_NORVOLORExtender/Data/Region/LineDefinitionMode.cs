namespace NORVOLOR.Extender.Data.Region
{
    /// <summary>
    /// How a linescan's two points define its line.
    /// </summary>
    public enum LineDefinitionMode
    {
        /// <summary>The first point is the line's centre and the second one of its ends.</summary>
        FromCentreAndAngle,

        /// <summary>The points are the line's ends.</summary>
        LengthAndArea
    }
}
