/*
 * Converts DAC positions between a full DAC space, a scan area inside it, and a normalized space
 * where the scan area runs from 0 to 1 on each axis. The constructor fixes each axis's area width
 * in DAC steps and its offset within full space. X and Y use the same formulas independently.
 */
using System.CodeDom.Compiler;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl
{
    public class ScanCoordinates
    {
        public ScanCoordinates(uint scanAreaDacSteps_X, uint scanAreaDacSteps_Y, uint scanAreaOffsetFromFullDacSpace_X, uint scanAreaOffsetFromFullDacSpace_Y)
        {
            ScanAreaDacSteps_X = scanAreaDacSteps_X;
            ScanAreaDacSteps_Y = scanAreaDacSteps_Y;
            ScanAreaOffsetFromFullDacSpace_X = scanAreaOffsetFromFullDacSpace_X;
            ScanAreaOffsetFromFullDacSpace_Y = scanAreaOffsetFromFullDacSpace_Y;
        }

        public double FullDacSpaceOffsetToNormalizedSpace_X(uint fullDacSpaceOffset)
        {
            // Example: full offset 600, area offset 200 and 400 steps give (600-200)/400 = 1.0.
            // Casting to double first lets offsets below the area offset come out negative instead
            // of wrapping as uint.
            return ((double)fullDacSpaceOffset - ScanAreaOffsetFromFullDacSpace_X) / ScanAreaDacSteps_X;
        }

        public double FullDacSpaceOffsetToNormalizedSpace_Y(uint fullDacSpaceOffset)
        {
            return ((double)fullDacSpaceOffset - ScanAreaOffsetFromFullDacSpace_Y) / ScanAreaDacSteps_Y;
        }

        public uint ScanAreaDacSteps_X { get; }

        public uint ScanAreaDacSteps_Y { get; }

        public uint ScanAreaOffsetFromFullDacSpace_X { get; }

        public uint ScanAreaOffsetFromFullDacSpace_Y { get; }

        public double ScanAreaDacOffsetToNormalizedSpace_X(int scanAreaDacOffset)
        {
            return (double)scanAreaDacOffset / ScanAreaDacSteps_X;
        }

        public double ScanAreaDacOffsetToNormalizedSpace_Y(int scanAreaDacOffset)
        {
            return (double)scanAreaDacOffset / ScanAreaDacSteps_Y;
        }

        public double NormalizedSpaceToScanAreaDacOffset_X(double normalizedOffset)
        {
            // Inverse of the scan-area conversion; the result stays fractional, so callers choose
            // how to round.
            return normalizedOffset * ScanAreaDacSteps_X;
        }

        public double NormalizedSpaceToScanAreaDacOffset_Y(double normalizedOffset)
        {
            return normalizedOffset * ScanAreaDacSteps_Y;
        }
    }
}
