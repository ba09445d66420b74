/*
 * Wraps the beam-control Repeat parameter as a list item whose data is a repeat count, printed
 * with the base class's simple form.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.ParameterListItems
{
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.PLTM;
    using System.Globalization;

    public sealed class ChordRepeat : ParameterListItem
    {
        public ChordRepeat() : base(ParameterId_BeamControl.Repeat) { }
        /// <summary>
        /// Overload choice decides the path: uint values pass through GetDataValue into the base
        /// constructor, and ushort values are stored afterwards by SetDataValue.
        /// </summary>
        public ChordRepeat(uint value) : base(ParameterId_BeamControl.Repeat, ParameterListItem.GetDataValue(value)) { }

        public ChordRepeat(ushort count) : base(ParameterId_BeamControl.Repeat)
        {
            this.SetDataValue(count);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "ChordRepeat, count: {0} ({1})",
                this.Data, ToStringSimple());
        }
    }
}
