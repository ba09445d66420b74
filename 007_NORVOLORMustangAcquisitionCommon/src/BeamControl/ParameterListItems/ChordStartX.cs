/*
 * Wraps the beam-control ChordStartX parameter as a list item whose data is a start position,
 * printed in DAC steps.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.ParameterListItems
{
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.PLTM;
    using System;
    using System.Globalization;

    public sealed class ChordStartX : ParameterListItem
    {
        public ChordStartX() : base(ParameterId_BeamControl.ChordStartX) { }
        public ChordStartX(uint value) : base(ParameterId_BeamControl.ChordStartX, ParameterListItem.GetDataValue(value)) { }
        /// <summary>
        /// Chosen for ushort arguments and for int constants that fit in a ushort; a uint argument
        /// takes the GetDataValue path above.
        /// </summary>
        public ChordStartX(ushort position) : base(ParameterId_BeamControl.ChordStartX)
        {
            this.SetDataValue(position);
        }

        public override string ToString()
        {
            return String.Format(CultureInfo.InvariantCulture, "ChordStartX, position: {0} dac steps ({1})",
                this.Data, ToStringSimple());
        }
    }
}
