using System.Windows;
using System.Windows.Media.Media3D;

namespace NORVOLOR.Mustang.Automation.Stage
{
    /// <summary>
    /// How a microscope's stage is built: the sense of its X and Y axes on the screen, the beam's
    /// direction in stage coordinates, and where and which way its rotation axis turns.
    /// </summary>
    public class StageDefinition
    {
        /// <summary>Gets or sets the sense of the stage's X and Y axes on the screen (+1 or -1 each).</summary>
        public Vector Dirn { get; set; } = new Vector(1, 1);

        /// <summary>Gets or sets the beam's direction in stage coordinates.</summary>
        public Vector3D Beam { get; set; } = new Vector3D(0, 0, -1);

        /// <summary>Gets or sets the position of the rotation axis in stage X and Y.</summary>
        public Point RotateAxisPos { get; set; }

        /// <summary>Gets or sets the sense of rotation about the stage's Z axis (+1 or -1).</summary>
        public int RotateAxisZDir { get; set; } = 1;
    }

    /// <summary>
    /// A stage position: X, Y and Z in millimetres, tilt and rotation in degrees.
    /// </summary>
    public class Position
    {
        /// <summary>Initializes the position.</summary>
        public Position(double x, double y, double z, double tilt, double rotate)
        {
            X = x;
            Y = y;
            Z = z;
            Tilt = tilt;
            Rotate = rotate;
        }

        /// <summary>Gets the X coordinate.</summary>
        public double X { get; }

        /// <summary>Gets the Y coordinate.</summary>
        public double Y { get; }

        /// <summary>Gets the Z coordinate.</summary>
        public double Z { get; }

        /// <summary>Gets the tilt.</summary>
        public double Tilt { get; }

        /// <summary>Gets the rotation.</summary>
        public double Rotate { get; }

        /// <summary>Gets X, Y and Z as a point.</summary>
        public Point3D Point3D => new Point3D(X, Y, Z);
    }
}
