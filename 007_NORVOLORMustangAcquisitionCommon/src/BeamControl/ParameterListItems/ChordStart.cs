/*
 * Wraps the beam-control ChordStart parameter as a list item; the parameterless form sets its data
 * to 1.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.ParameterListItems
{
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.PLTM;
    using System.Globalization;

    public sealed class ChordStart : ParameterListItem
    {
        public ChordStart() : base(ParameterId_BeamControl.ChordStart)
        {
            this.SetDataValue(1);
        }

        /// <summary>
        /// The raw uint goes through GetDataValue here, so the default data of 1 from the
        /// parameterless form does not apply.
        /// </summary>
        public ChordStart(uint value) : base(ParameterId_BeamControl.ChordStart, ParameterListItem.GetDataValue(value)) { }


        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "ChordStart ({1})",
                this.Data, ToStringSimple());
        }
    }
}
