/*
 * Wraps the beam-control chord-length parameter as a list item whose data holds a pixel count,
 * with a debug string that adds the base class's simple form.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.ParameterListItems
{
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.PLTM;
    using System;
    using System.Globalization;

    public sealed class ChordLength : ParameterListItem
    {
        public ChordLength() : base(ParameterId_BeamControl.ChordLength) { }
        /// <summary>
        /// A uint argument goes through GetDataValue, while a ushort argument, including an int
        /// constant that fits, binds to the pixels overload instead.
        /// </summary>
        public ChordLength(uint value) : base(ParameterId_BeamControl.ChordLength, ParameterListItem.GetDataValue(value)) { }
        public ChordLength(ushort pixels) : base(ParameterId_BeamControl.ChordLength)
        {
            this.SetDataValue(pixels);
        }

        public override string ToString()
        {
            return String.Format(CultureInfo.InvariantCulture, "ChordLength, length: {0} pixels ({1})",
                this.Data, ToStringSimple());
        }
    }
}
