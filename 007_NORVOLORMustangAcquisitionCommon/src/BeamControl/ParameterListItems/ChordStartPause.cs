/*
 * Wraps the beam-control ChordStartPause parameter as a list item whose data is a pause length in
 * microseconds, with a readable ToString added.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.ParameterListItems
{
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.PLTM;
    using System;
    using System.Globalization;

    public sealed class ChordStartPause : ParameterListItem
    {
        /// <summary>
        /// The cast steers overload resolution to a ushort data parameter, so an instance built
        /// without arguments has a zero pause.
        /// </summary>
        public ChordStartPause() : base(ParameterId_BeamControl.ChordStartPause, (ushort)0) { }
        public ChordStartPause(uint value) : base(ParameterId_BeamControl.ChordStartPause, ParameterListItem.GetDataValue(value)) { }

        public ChordStartPause(ushort duration_us) : base(ParameterId_BeamControl.ChordStartPause)
        {
            this.SetDataValue(duration_us);
        }

        public override string ToString()
        {
            return String.Format(CultureInfo.InvariantCulture, "ChordStartPause, duration: {0} µs ({1})",
                this.Data, ToStringSimple());
        }
    }
}
