/*
 * Builds a plain ParameterListItem with the ChordStartPause id and a microsecond duration, not the
 * ChordStartPause subclass with its own ToString.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.ParameterListItems
{
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.PLTM;

    public static class BeamControlParameterItemFactory
    {
        public static ParameterListItem CreateChordStartPause(ushort duration_us)
        {
            return new ParameterListItem(ParameterId_BeamControl.ChordStartPause, duration_us);
        }
    }
}
