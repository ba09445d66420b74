/*
 * Wraps the beam-control Dwell parameter, a duration in microseconds. ParameterListBuilder stages
 * it from a dwell property and also seeds an empty one before the first chord.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.ParameterListItems
{
    using System.Globalization;

    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.PLTM;

    public sealed class Dwell : ParameterListItem
    {
        public Dwell()
            : base(ParameterId_BeamControl.Dwell)
        {
        }

        public Dwell(uint value)
            : base(ParameterId_BeamControl.Dwell, GetDataValue(value))
        {
        }

        /// <summary>
        /// The full ushort range is accepted, so dwell tops out at 65535 µs.
        /// </summary>
        public Dwell(ushort duration_us)
            : base(ParameterId_BeamControl.Dwell)
        {
            this.SetDataValue(duration_us);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Dwell, duration: {0} µs ({1})", this.Data, this.ToStringSimple());
        }
    }
}
