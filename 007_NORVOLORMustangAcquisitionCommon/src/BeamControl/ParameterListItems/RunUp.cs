/*
 * Wraps the RunUp parameter, a run-up length in pixels that ParameterListBuilder stages from the
 * runup and RunUpPixels properties.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.ParameterListItems
{
    using System;
    using System.Globalization;

    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.PLTM;

    public sealed class RunUp : ParameterListItem
    {
        public RunUp()
            : base(ParameterId_BeamControl.RunUp)
        {
        }

        public RunUp(uint value)
            : base(ParameterId_BeamControl.RunUp, GetDataValue(value))
        {
        }

        public RunUp(ushort pixels)
            : base(ParameterId_BeamControl.RunUp)
        {
            // Only 0..127 is accepted; 128 or more throws ArgumentException before any data is
            // set. The uint overload applies no such check.
            if (pixels > 127)
            {
                throw new ArgumentException("RunUp pixel value should be in the interval 0..127, requested: " + pixels.ToString(CultureInfo.InvariantCulture), "pixels");
            }
            this.SetDataValue(pixels);
        }

        public override string ToString()
        {
            return string.Format(
                CultureInfo.InvariantCulture,
                "RunUp, Run up: {0} pixels ({1})",
                this.Data,
                this.ToStringSimple());
        }
    }
}
