/*
 * Wraps the beam-control ChordStartY parameter, whose data is a Y start position counted in DAC
 * steps. ParameterListBuilder fills it from a normalized coordinate, and ParameterListMap rebuilds
 * it from a raw uint.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.ParameterListItems
{
    using System.Globalization;

    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.PLTM;

    public sealed class ChordStartY : ParameterListItem
    {
        public ChordStartY()
            : base(ParameterId_BeamControl.ChordStartY)
        {
        }

        public ChordStartY(uint value)
            : base(ParameterId_BeamControl.ChordStartY, GetDataValue(value))
        {
        }

        /// <summary>
        /// Integer literals bind to this overload rather than the uint one, since ushort converts
        /// implicitly to uint.
        /// </summary>
        public ChordStartY(ushort position)
            : base(ParameterId_BeamControl.ChordStartY)
        {
            this.SetDataValue(position);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "ChordStartY, position: {0} dac steps ({1})", this.Data, this.ToStringSimple());
        }
    }
}
