using System;
using System.Windows.Media.Media3D;

namespace NORVOLOR.Mustang.Automation.Stage
{
    /// <summary>
    /// Converts vectors between stage coordinates (Z along the sample's normal) and beam
    /// coordinates (Z along the beam) of a tilted sample: the rotation that turns the beam's Z
    /// axis onto the sample normal, about the axis normal to both.
    /// </summary>
    public class StageManipulator
    {
        /// <summary>Initializes the converter for a stage.</summary>
        public StageManipulator(StageDefinition stage)
        {
            Stage = stage;
        }

        /// <summary>Gets the stage.</summary>
        public StageDefinition Stage { get; }

        /// <summary>A vector in stage coordinates seen in beam coordinates, for a sample with the given normal (in beam coordinates).</summary>
        public Vector3D StageToBeam3D(Vector3D vector, Vector3D normal)
        {
            return Rotation(normal, false).Transform(vector);
        }

        /// <summary>A vector in beam coordinates seen in stage coordinates; the inverse of <see cref="StageToBeam3D"/>.</summary>
        public Vector3D BeamToStage3D(Vector3D vector, Vector3D normal)
        {
            return Rotation(normal, true).Transform(vector);
        }

        private static Matrix3D Rotation(Vector3D normal, bool inverse)
        {
            var matrix = Matrix3D.Identity;
            if (normal.Length == 0)
            {
                return matrix;
            }

            normal.Normalize();
            var beamAxis = new Vector3D(0, 0, 1);
            var axis = Vector3D.CrossProduct(beamAxis, normal);
            double angle = Vector3D.AngleBetween(beamAxis, normal);
            if (axis.Length < 1e-12)
            {
                // Normal along the beam (no rotation) or against it (half a turn about X).
                axis = new Vector3D(1, 0, 0);
            }
            if (Math.Abs(angle) > 1e-12)
            {
                matrix.Rotate(new Quaternion(axis, inverse ? -angle : angle));
            }
            return matrix;
        }
    }
}
