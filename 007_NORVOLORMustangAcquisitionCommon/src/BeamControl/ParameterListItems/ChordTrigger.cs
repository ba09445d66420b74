/*
 * Wraps the beam-control ChordTrigger parameter, a pixel count that ParameterListBuilder sets from
 * a property and ParameterListMap rebuilds from raw uint data. Unlike most chord parameters, the
 * builder's constructor gives it no default.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.ParameterListItems
{
    using System.Globalization;

    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.PLTM;

    public sealed class ChordTrigger : ParameterListItem
    {
        public ChordTrigger()
            : base(ParameterId_BeamControl.ChordTrigger)
        {
        }

        public ChordTrigger(uint value)
            : base(ParameterId_BeamControl.ChordTrigger, GetDataValue(value))
        {
        }

        /// <summary>
        /// There is no range check here, so any ushort pixel count is stored.
        /// </summary>
        public ChordTrigger(ushort pixels)
            : base(ParameterId_BeamControl.ChordTrigger)
        {
            this.SetDataValue(pixels);
        }

        public override string ToString()
        {
            return string.Format(
                CultureInfo.InvariantCulture,
                "ChordTrigger, length: {0} pixels ({1})",
                this.Data,
                this.ToStringSimple());
        }
    }
}
