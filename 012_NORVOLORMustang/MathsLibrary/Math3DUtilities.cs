using System;
using System.Windows.Media.Media3D;

namespace NORVOLOR.Mustang.MathsLibrary
{
    /// <summary>
    /// Vector and matrix helpers for rotations.
    /// </summary>
    public static class Math3DUtilities
    {
        /// <summary>The three rows of the 3x3 part of a matrix.</summary>
        public static Vector3D[] VectorsFromMatrix(Matrix3D matrix)
        {
            return new[]
            {
                new Vector3D(matrix.M11, matrix.M12, matrix.M13),
                new Vector3D(matrix.M21, matrix.M22, matrix.M23),
                new Vector3D(matrix.M31, matrix.M32, matrix.M33)
            };
        }

        /// <summary>The matrix whose 3x3 part has the given three rows.</summary>
        public static Matrix3D MatrixFromVectors(Vector3D[] rows)
        {
            return new Matrix3D(
                rows[0].X, rows[0].Y, rows[0].Z, 0,
                rows[1].X, rows[1].Y, rows[1].Z, 0,
                rows[2].X, rows[2].Y, rows[2].Z, 0,
                0, 0, 0, 1);
        }

        /// <summary>
        /// The vector turned by an angle in radians about a unit axis (right hand), so that it
        /// sweeps a cone around the axis.
        /// </summary>
        public static Vector3D ConeVector(Vector3D axis, Vector3D vector, double angleRad)
        {
            double cos = Math.Cos(angleRad);
            double sin = Math.Sin(angleRad);
            return vector * cos + Vector3D.CrossProduct(axis, vector) * sin + axis * (Vector3D.DotProduct(axis, vector) * (1 - cos));
        }
    }
}
