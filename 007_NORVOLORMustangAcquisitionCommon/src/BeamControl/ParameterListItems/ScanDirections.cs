/*
 * Packs the X and Y scan directions into two bits of one parameter. ParameterListBuilder derives
 * them from the signs of a step vector.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.ParameterListItems
{
    using System;
    using System.Globalization;

    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.PLTM;

    public sealed class ScanDirections : ParameterListItem
    {
        public ScanDirections()
            : base(ParameterId_BeamControl.ScanDirection)
        {
        }

        public ScanDirections(uint value)
            : base(ParameterId_BeamControl.ScanDirection, GetDataValue(value))
        {
        }

        public ScanDirections(ScanDirection directionX, ScanDirection directionY)
            : base(ParameterId_BeamControl.ScanDirection)
        {
            if(directionX == ScanDirection.Unknown)
            {
                throw new ArgumentException("Should have a value", "directionX");
            }
            if (directionY == ScanDirection.Unknown)
            {
                throw new ArgumentException("Should have a value", "directionY");
            }
            // Bit 0 set means X is decreasing, and bit 1 set means Y is decreasing. X decreasing
            // with Y increasing gives 1, and both decreasing gives 3.
            this.SetDataValue((ushort)((directionX == ScanDirection.Increasing ? 0 : 1) | (directionY == ScanDirection.Increasing ? 0 : 2)));
        }

        public override string ToString()
        {
            // Each direction prints as True when its bit is clear, that is, when that axis
            // increases.
            return string.Format(
                CultureInfo.InvariantCulture,
                "ScanDirection, X-direction: {0}; Y-direction: {1}; ({2})",
                (this.Data & 1) == 0,
                (this.Data & 2) == 0,
                this.ToStringSimple());
        }
    }
}
