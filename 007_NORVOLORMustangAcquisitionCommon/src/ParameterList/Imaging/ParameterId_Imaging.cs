/*
 * Internal imaging parameter identifiers; Dwell_us is 65, written in decimal.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ParameterList.Imaging
{
    internal enum ParameterId_Imaging
    {
        Unknown = 0,
        Dwell_us = 65,
    }
}
