using System;
using System.Windows.Media.Media3D;

namespace NORVOLOR.Mustang.Data.Ebsd
{
    /// <summary>
    /// A crystal orientation as Euler angles in radians (Bunge convention: rotations of phi1
    /// about Z, Phi about the new X, phi2 about the new Z).
    /// </summary>
    public class Euler
    {
        /// <summary>Initializes the orientation from its three angles in radians.</summary>
        public Euler(double euler1Rad, double euler2Rad, double euler3Rad)
        {
            Euler1Rad = euler1Rad;
            Euler2Rad = euler2Rad;
            Euler3Rad = euler3Rad;
        }

        /// <summary>Initializes the orientation from its orientation matrix (see <see cref="OrientationMatrix"/>).</summary>
        public Euler(Matrix3D matrix)
        {
            double cosPhi = Math.Max(-1.0, Math.Min(1.0, matrix.M33));
            Euler2Rad = Math.Acos(cosPhi);
            if (Math.Abs(Math.Sin(Euler2Rad)) > 1e-9)
            {
                Euler1Rad = Math.Atan2(matrix.M31, -matrix.M32);
                Euler3Rad = Math.Atan2(matrix.M13, matrix.M23);
            }
            else
            {
                // Phi of 0 or pi: only phi1 + phi2 (or phi1 - phi2) is defined; phi2 is taken as 0.
                Euler1Rad = Math.Atan2(matrix.M12, matrix.M11);
                Euler3Rad = 0.0;
            }
        }

        /// <summary>Gets the first angle, phi1, in radians.</summary>
        public double Euler1Rad { get; }

        /// <summary>Gets the second angle, Phi, in radians.</summary>
        public double Euler2Rad { get; }

        /// <summary>Gets the third angle, phi2, in radians.</summary>
        public double Euler3Rad { get; }

        /// <summary>
        /// Gets the orientation matrix g, which takes sample coordinates to crystal coordinates
        /// (rows are the crystal axes in sample coordinates).
        /// </summary>
        public Matrix3D OrientationMatrix
        {
            get
            {
                double c1 = Math.Cos(Euler1Rad), s1 = Math.Sin(Euler1Rad);
                double c = Math.Cos(Euler2Rad), s = Math.Sin(Euler2Rad);
                double c2 = Math.Cos(Euler3Rad), s2 = Math.Sin(Euler3Rad);
                return new Matrix3D(
                    c1 * c2 - s1 * s2 * c, s1 * c2 + c1 * s2 * c, s2 * s, 0,
                    -c1 * s2 - s1 * c2 * c, -s1 * s2 + c1 * c2 * c, c2 * s, 0,
                    s1 * s, -c1 * s, c, 0,
                    0, 0, 0, 1);
            }
        }
    }
}
