using System.Windows;

namespace NORVOLOR.Mustang.Data.Ed
{
    /// <summary>
    /// Look-ups on spectra held as points of energy (keV) and counts, in ascending energy.
    /// </summary>
    public static class SpectrumFunctions
    {
        /// <summary>The index of the point whose energy is closest to the given one.</summary>
        public static bool TryGetIndexOfPointClosestToEnergy(Point[] points, double energy, out int index)
        {
            return TryGetIndexOfPointClosestToEnergy(points, points?.Length ?? 0, energy, out index);
        }

        /// <summary>
        /// The index, among the first count points, of the point whose energy is closest to the
        /// given one; false when there are no points or the energy is not a number.
        /// </summary>
        public static bool TryGetIndexOfPointClosestToEnergy(Point[] points, int count, double energy, out int index)
        {
            index = -1;
            if (points == null || count <= 0 || double.IsNaN(energy))
            {
                return false;
            }

            // Binary search for the first point at or above the energy, then the nearer neighbour.
            int low = 0;
            int high = count - 1;
            while (low < high)
            {
                int middle = (low + high) / 2;
                if (points[middle].X < energy)
                {
                    low = middle + 1;
                }
                else
                {
                    high = middle;
                }
            }

            index = low;
            if (low > 0 && energy - points[low - 1].X <= points[low].X - energy)
            {
                index = low - 1;
            }

            return true;
        }
    }
}
