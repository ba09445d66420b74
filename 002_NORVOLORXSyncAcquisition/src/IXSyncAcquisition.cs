using Microsoft.Win32;
using NORVOLOR.XSyncAcquisition.Properties;
using System;
using System.Runtime.InteropServices;

namespace NORVOLOR.XSyncAcquisition
{
    /// <summary>
    /// COM clients bind to this Guid and to the DispIds below. Because the interface is dual,
    /// early-bound clients also depend on member order. Keep all three stable.
    /// </summary>
    [ComVisible(true)]
    [Guid("1CF9FB0C-2B0E-457F-91A3-6E57BBD7C191")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IXSyncAcquisition
    {
        [DispId(1)]
        int[] EDS_GetEnergyRangeOptions();

        [DispId(2)]
        bool EDS_SetEnergyRange(int energyRange);

        [DispId(3)]
        int[] EDS_GetProcessTimeOptions();

        [DispId(4)]
        bool EDS_SetProcessTime(int processTime);

        [DispId(5)]
        int[] EDS_GetNumberOfChannelsOptions();

        [DispId(6)]
        bool EDS_SetNumberOfChannels(int numberOfChannels);

        [DispId(7)]
        bool EDS_SetAcquisitionTime(double acquireTime);

        [DispId(8)]
        int EDS_GetAcquisitionMode();

        [DispId(9)]
        void EDS_SetAcquisitionMode(int mode);

        [DispId(10)]
        string[] EDS_AvailableDevices();

        [DispId(11)]
        string EDS_GetPrimaryDevice();

        [DispId(12)]
        bool EDS_IsDeviceEnabled(string deviceId);

        [DispId(13)]
        bool EDS_EnableDevice(string deviceId, bool isEnabled);

        [DispId(14)]
        bool EDS_StartSpectrumAcquisition();

        [DispId(15)]
        bool EDS_IsAcquiring();

        [DispId(16)]
        bool EDS_StopAcquisition();

        [DispId(17)]
        bool EDS_IsEdHardwareReady();

        [DispId(18)]
        bool EDS_StartSIAcquisition(int numberOfSpectra);

        /// <summary>
        /// Ref arrays marshal as in/out SAFEARRAYs, so the callee can hand back a new array rather
        /// than filling the caller's one.
        /// </summary>
        [DispId(19)]
        bool EDS_GetSpectrumData(
            ref int[] spectrumData,
            ref double realTime,
            ref double liveTime,
            ref double zeroChannelValue);

        [DispId(20)]
        bool EDS_GetSIAcquisitionData(
            int startIndex,
            int endIndex,
            ref int[] spectrumData,
            ref double[] livetimes,
            ref double[] realtimes,
            ref double zeroChannelValue);

        /// <summary>
        /// COM has no overloading, so type library export gives this second EDS_IsAcquiring a
        /// decorated name. Late-bound callers reach it through DispId 21.
        /// </summary>
        [DispId(21)]
        bool EDS_IsAcquiring(ref int lastSpectrumIndex);

        /// <summary>
        /// The return value is the code, and the message comes back through the ref string.
        /// </summary>
        [DispId(22)]
        int EDS_GetLastError(ref string message);

        [DispId(23)]
        int EDS_GetCountRate(string deviceId);

        [DispId(24)]
        double EDS_GetDeadTime(string deviceId);

        [DispId(25)]
        bool EDS_GetDetectorIsInsertable(string deviceId);

        [DispId(26)]
        bool EDS_GetDetectorIsInserted(string deviceId);

        [DispId(27)]
        bool EDS_SetDetectorIsInserted(string deviceId, bool isInserted);

        [DispId(28)]
        bool EDS_SetPrimaryDevice(string deviceId);
    }
}
