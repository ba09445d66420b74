using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using NORVOLOR.Mustang.Automation.Stage;

namespace NORVOLOR.Mustang.Automation.AreasAndLayouts
{
    /// <summary>
    /// An area of the sample to acquire, defined by stage reference positions on a stage.
    /// </summary>
    public abstract class AreaBase
    {
        /// <summary>Gets or sets the stage the positions are on.</summary>
        public StageDefinition Stage { get; set; } = new StageDefinition();

        /// <summary>Gets or sets the sample's normal in beam coordinates (along the beam for an untilted sample).</summary>
        public Vector3D Normal { get; set; } = new Vector3D(0, 0, 1);

        /// <summary>Gets the stage positions that define the area.</summary>
        public IList<Position> ReferencePositions { get; } = new List<Position>();

        /// <summary>Gets or sets the area as the user is changing it, null while unchanged.</summary>
        public AreaBase ModifiedArea { get; set; }

        /// <summary>
        /// Gets the area's size in square millimetres: that of the polygon through the reference
        /// positions in stage X and Y (none for fewer than three).
        /// </summary>
        public virtual double Area
        {
            get
            {
                if (ReferencePositions.Count < 3)
                {
                    return 0.0;
                }

                double twiceArea = 0.0;
                for (int i = 0, j = ReferencePositions.Count - 1; i < ReferencePositions.Count; j = i++)
                {
                    twiceArea += ReferencePositions[j].X * ReferencePositions[i].Y - ReferencePositions[i].X * ReferencePositions[j].Y;
                }
                return Math.Abs(twiceArea) / 2.0;
            }
        }
    }

    /// <summary>
    /// A circle on the sample.
    /// </summary>
    public class CircularArea : AreaBase
    {
        /// <summary>Gets or sets the centre, in stage coordinates.</summary>
        public Point3D Centre { get; set; }

        /// <summary>Gets or sets the radius, in millimetres.</summary>
        public double Radius { get; set; }

        /// <summary>Gets the circle's size in square millimetres.</summary>
        public override double Area => Math.PI * Radius * Radius;
    }

    /// <summary>
    /// A four-cornered area, its corners the reference positions.
    /// </summary>
    public class QuadrilateralArea : AreaBase
    {
    }

    /// <summary>
    /// Separate stage positions, each a field.
    /// </summary>
    public class DiscreteStageLocations : AreaBase
    {
    }

    /// <summary>
    /// An analysis of points rather than of fields.
    /// </summary>
    public interface IPointAnalysis
    {
    }

    /// <summary>
    /// Single points, each analysed on its own.
    /// </summary>
    public class IndividualPoints : DiscreteStageLocations, IPointAnalysis
    {
    }

    /// <summary>
    /// Points along a line from its first reference position to its last.
    /// </summary>
    public class PointAnalysisLineAreaStartEnd : AreaBase, IPointAnalysis
    {
    }
}
