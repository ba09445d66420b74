using NORVOLOR.Mustang.Data.Ed;

namespace NORVOLOR.Mustang.Wds.Data
{
    /// <summary>
    /// A wavelength-dispersive scan shown as a spectrum; its counts are shown per second.
    /// </summary>
    public interface IWdsScan : ICommonSpectrumViewData
    {
    }
}
