namespace NORVOLOR.Mustang.Data
{
    /// <summary>
    /// The microscope's conditions when data was acquired.
    /// </summary>
    public class MicroscopeConditions
    {
        /// <summary>Gets or sets the stage's position.</summary>
        public StageConditions StageConditions { get; set; }
    }

    /// <summary>
    /// The stage's position: X, Y and Z in millimetres, tilt and rotation in degrees.
    /// </summary>
    public class StageConditions
    {
        /// <summary>Gets or sets X.</summary>
        public double StageX { get; set; }

        /// <summary>Gets or sets Y.</summary>
        public double StageY { get; set; }

        /// <summary>Gets or sets Z.</summary>
        public double StageZ { get; set; }

        /// <summary>Gets or sets the tilt.</summary>
        public double StageTilt { get; set; }

        /// <summary>Gets or sets the rotation.</summary>
        public double StageRotate { get; set; }
    }
}
