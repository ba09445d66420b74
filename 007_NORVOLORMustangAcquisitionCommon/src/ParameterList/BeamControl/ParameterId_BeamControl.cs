/*
 * Numeric identifiers for beam-control parameters, with Unknown as the zero default; values run
 * from 0x48 to 0x58 and skip 0x4B, 0x51 and 0x52.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ParameterList.BeamControl
{
    public enum ParameterId_BeamControl
    {
        Unknown = 0,
        ChordStartPause = 0x48,
        RunUp = 0x49,
        ScanLag = 0x4A,
        StepX = 0x4C,
        StepY = 0x4D,
        ScanDirection = 0x4E,
        Dwell_us = 0x4F,
        MainsSync = 0x50,
        Repeat = 0x53,
        ChordStartX = 0x54,
        ChordStartY = 0x55,
        ChordLength = 0x56,
        ChordTrigger = 0x57,
        ChordStart = 0x58,
    }
}
