/*
 * Declares one contract that is exposed two ways: as a dual COM interface with a fixed GUID and
 * dispatch IDs, and as a WCF service contract whose operations mirror the same members. The calls
 * cover acquisition settings, device selection and enabling, starting and stopping single-spectrum
 * and spectrum-image acquisitions, reading their data back, and detector count rate, dead time and
 * insertion. Results and data come back through return values and ref parameters.
 */
using Microsoft.Win32;
using NORVOLOR.XSyncAcquisition.Properties;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace NORVOLOR.XSyncAcquisition
{
    /// <summary>
    /// COM clients bind either early, through the vtable in declaration order, or late, through
    /// IDispatch and the DispIds. Changing the GUID, reordering members or renumbering ids breaks
    /// existing COM callers.
    /// </summary>
    [ComVisible(true)]
    [Guid("1CF9FB0C-2B0E-457F-91A3-6E57BBD7C191")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ServiceContract]
    public interface IXSyncAcquisition
    {
        /// <summary>
        /// DispIds run from 1 to 28 without gaps or repeats, so a new member needs a new, unused
        /// id.
        /// </summary>
        [DispId(1)]
        [OperationContract]
        int[] EDS_GetEnergyRangeOptions();

        [DispId(2)]
        [OperationContract]
        bool EDS_SetEnergyRange(int energyRange);

        [DispId(3)]
        [OperationContract]
        int[] EDS_GetProcessTimeOptions();

        [DispId(4)]
        [OperationContract]
        bool EDS_SetProcessTime(int processTime);

        [DispId(5)]
        [OperationContract]
        int[] EDS_GetNumberOfChannelsOptions();

        [DispId(6)]
        [OperationContract]
        bool EDS_SetNumberOfChannels(int numberOfChannels);

        [DispId(7)]
        [OperationContract]
        bool EDS_SetAcquisitionTime(double acquireTime);

        [DispId(8)]
        [OperationContract]
        int EDS_GetAcquisitionMode();

        /// <summary>
        /// Unlike the other setters, this returns nothing, so callers get no result from the call
        /// itself.
        /// </summary>
        [DispId(9)]
        [OperationContract]
        void EDS_SetAcquisitionMode(int mode);

        [DispId(10)]
        [OperationContract]
        string[] EDS_AvailableDevices();

        [DispId(11)]
        [OperationContract]
        string EDS_GetPrimaryDevice();

        [DispId(12)]
        [OperationContract]
        bool EDS_IsDeviceEnabled(string deviceId);

        [DispId(13)]
        [OperationContract]
        bool EDS_EnableDevice(string deviceId, bool isEnabled);

        [DispId(14)]
        [OperationContract]
        bool EDS_StartSpectrumAcquisition();

        [DispId(15)]
        [OperationContract]
        bool EDS_IsAcquiring();

        [DispId(16)]
        [OperationContract]
        bool EDS_StopAcquisition();

        [DispId(17)]
        [OperationContract]
        bool EDS_IsEdHardwareReady();

        [DispId(18)]
        [OperationContract]
        bool EDS_StartSIAcquisition(int numberOfSpectra);

        /// <summary>
        /// By-ref arrays let the implementation supply an array of its own size. Over WCF, each ref
        /// parameter is sent with the request and returned with the reply.
        /// </summary>
        [DispId(19)]
        [OperationContract]
        bool EDS_GetSpectrumData(
            ref int[] spectrumData,
            ref double realTime,
            ref double liveTime,
            ref double zeroChannelValue);

        /// <summary>
        /// The index pair picks which spectra of a spectrum-image run to read. The data, live times
        /// and real times all return through ref parameters.
        /// </summary>
        [DispId(20)]
        [OperationContract]
        bool EDS_GetSIAcquisitionData(
            int startIndex,
            int endIndex,
            ref int[] spectrumData,
            ref double[] livetimes,
            ref double[] realtimes,
            ref double zeroChannelValue);

        /// <summary>
        /// COM has no overloading, so type library export gives this second EDS_IsAcquiring a
        /// decorated name. Late-bound callers reach it through DispId 21, and WCF clients through
        /// the operation name EDS_IsAcquiring_2.
        /// </summary>
        [DispId(21)]
        [OperationContract(Name = "EDS_IsAcquiring_2")]
        bool EDS_IsAcquiring(ref int lastSpectrumIndex);

        /// <summary>
        /// The message text returns through the ref string, alongside the integer result.
        /// </summary>
        [DispId(22)]
        [OperationContract]
        int EDS_GetLastError(ref string message);

        [DispId(23)]
        [OperationContract]
        int EDS_GetCountRate(string deviceId);

        [DispId(24)]
        [OperationContract]
        double EDS_GetDeadTime(string deviceId);

        [DispId(25)]
        [OperationContract]
        bool EDS_GetDetectorIsInsertable(string deviceId);

        [DispId(26)]
        [OperationContract]
        bool EDS_GetDetectorIsInserted(string deviceId);

        [DispId(27)]
        [OperationContract]
        bool EDS_SetDetectorIsInserted(string deviceId, bool isInserted);

        [DispId(28)]
        [OperationContract]
        bool EDS_SetPrimaryDevice(string deviceId);
    }
}
