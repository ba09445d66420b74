/*
 * Internal identifiers for three preset-time word parameters, at consecutive values 0x5C to 0x5E.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ParameterList.Ed
{
    internal enum ParameterId_Ed
    {
        Unknown = 0,
        PresetTime_LowWord = 0x5C,
        PresetTime_MiddleWord = 0x5D,
        PresetTime_HighWord = 0x5E,
    }
}
