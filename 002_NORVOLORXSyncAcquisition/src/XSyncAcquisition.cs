using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using log4net;
using NORVOLOR.Extender;
using NORVOLOR.Extender.Acquisition;
using NORVOLOR.Extender.Acquisition.Ed;
using NORVOLOR.Extender.Data;
using NORVOLOR.Extender.Data.Ed;
using NORVOLOR.Extender.Data.Region;
using NORVOLOR.Extender.DetectorControl;
using NORVOLOR.Extender.MonitorControl;
using NORVOLOR.Extender.Acquisition.XSync;

using NORVOLOR.XSyncAcquisition.Properties;

namespace NORVOLOR.XSyncAcquisition
{
    /// <summary>
    /// Implementation of acquisition interface using Extender.
    /// </summary>
    [Guid("2E8172E6-5269-48F4-8B50-BE7FC5E88C60")]
    [SuppressMessage("Microsoft.Interoperability", "CA1409:ComVisibleTypesShouldBeCreatable", MessageId = "NORVOLOR.XSyncAcquisition.XSyncAcquisition")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class XSyncAcquisition : IXSyncAcquisition
    {
        private enum AcquisitionState
        {
            Idle,
            StartingSpectrum,
            AcquiringSpectrum,
            StartingMap,
            AcquiringMap
        }

        /// <summary>
        /// 4096 * 4096 = 16777216, the most spectra that fit in 4096 lines of 4096 beam locations
        /// each.
        /// </summary>
        private const int MaximumNumberOfSpectra = 16777216;
        /// <summary>
        /// One beam location out of the 4096 per line used when the chord list is built.
        /// </summary>
        private const double PixelSize = 1.0 / 4096;

        private static ILog log;
        private IXSyncEdMapSettings mapSettings;
        private IEdSpectrumSettings spectrumSettings;
        private IXSyncEdMapAcquisitionController mapController;
        private IEdSpectrumAcquisitionController spectrumController;
        private IEdSpectrum currentSpectrum;
        private IEdMap currentMap;
        private object acquisitionSyncLock;
        private IMonitoringController monitor;
        private IEdDetectorControl[] detectorControl;
        private Dictionary<string, EdHardwareId> deviceIdMap;
        private Dictionary<EdHardwareId, string> hardwareIdMap;

        static XSyncAcquisition()
        {
            // This is registered once per AppDomain, before any instance exists, so Extender types
            // can resolve to assemblies that are already loaded.
            AppDomain.CurrentDomain.AssemblyResolve += GetAssemblyFromCurrentDomain;
        }

        /// <summary>
        /// Constructor for the XSyncAcquisition. This constructor will instantiate a copy of the XSyncAcquisition
        /// with acquisition controllers connected essential hardware.
        /// </summary>
        public XSyncAcquisition()
        {
            acquisitionSyncLock = new object();

            // This must run before the factory calls below, so that the Extender loader can find
            // its dependencies in this assembly's directory.
            UpdatePathEnvironmentVariable();

            // initialize settings for the XSyncAcquisition
            mapSettings = AcquireFactory.CreateXSyncEdMapSettings();
            // These defaults apply to every map run unless a caller changes them. Gate-and-beam
            // sync, one frame, and no summed spectrum.
            mapSettings.XSyncSettings.SynchronizationMode = XSyncMode.GateAndBeam;
            mapSettings.XSyncSettings.FrameCount = 1;
            mapSettings.AcquireSpectrum = false;

            // this assumes that LiveTime will be preferred.
            mapSettings.EdSettings.TimeMode = EdTimeMode.LiveTime;
            deviceIdMap = new Dictionary<string, EdHardwareId>();
            hardwareIdMap = new Dictionary<EdHardwareId, string>();
            foreach (EdHardwareId hardwareId in mapSettings.EdSettings.IsHardwareEnabled.Keys)
            {
                string deviceId = GetEdDeviceId(hardwareId);
                // this ensures that the last EdHardwareId corresponding to an EdDeviceId will be selected
                deviceIdMap[deviceId] = hardwareId;
                // Every hardware id is kept in this direction, so two hardware ids can map to one
                // device id while only one of them maps back.
                hardwareIdMap[hardwareId] = deviceId;
            }

            spectrumSettings = AcquireFactory.CreateEdSpectrumSettings();
            spectrumController = AcquireFactory.CreateEdSpectrumServer();
            mapController = AcquireFactory.CreateXSyncEdMapServer();

            monitor = AcquireFactory.CreateMonitorControl();

            detectorControl = AcquireFactory.CreateEdDetectorControl();

            // log is static, so each new instance reassigns it to the same logger.
            log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

            LicenseCheck.AssertExtenderHighSpeedMappingModuleEnable();

            // Subscribe to events
            spectrumController.ExperimentStarted += OnSpectrumControllerExperimentStarted;
            spectrumController.ExperimentFinished += OnSpectrumControllerExperimentFinished;

            mapController.ExperimentStarting += OnMapControllerExperimentStarting;
            mapController.ExperimentStarted += OnMapControllerExperimentStarted;
            mapController.ExperimentFinished += OnMapControllerExperimentFinished;
        }

        // This method ensures that the install directory is in the
        // environment path, and thereby visible to the Extender loader
        private static void UpdatePathEnvironmentVariable()
        {
            var path = Environment.GetEnvironmentVariable("Path", EnvironmentVariableTarget.Process) ?? string.Empty;
            var executionPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // Path entries are compared case-insensitively, so the directory is added at most once
            // per process.
            if (!path.Split(';').Contains(executionPath, StringComparer.OrdinalIgnoreCase))
            {
                // The directory is put first so it is searched before any other Path entry.
                var updatedPath = String.Join(";", executionPath, path);
                Environment.SetEnvironmentVariable("Path", updatedPath, EnvironmentVariableTarget.Process);
            }
        }

        private static Assembly GetAssemblyFromCurrentDomain(object sender, ResolveEventArgs args)
        {
            // Only an exact full-name match is returned. Returning null lets normal resolution
            // fail as usual.
            var assembly = AppDomain.CurrentDomain.GetAssemblies()
                .FirstOrDefault(a => a.FullName == args.Name);
            return assembly;
        }

        // Shortest unique version of the id or the full ID if an alias for the name cannot be found
        private static string GetEdDeviceId(EdHardwareId hardwareId)
        {
            // This splits at the first underscore only and keeps what follows. "A_B_C" gives
            // "B_C", and "A" with no underscore gives "A". Empty pieces are dropped, so "_X" gives
            // "X".
            var shortDeviceId = (hardwareId.EdDeviceId).Split(new[] { '_' }, 2, StringSplitOptions.RemoveEmptyEntries).LastOrDefault();
            if (!string.IsNullOrEmpty(shortDeviceId))
            {
                return shortDeviceId;
            }

            // This is reached only when the split yields nothing, for example when the id is empty
            // or all underscores.
            return hardwareId.EdDeviceId;
        }

        private EdHardwareId GetHardwareId(string deviceId)
        {
            EdHardwareId hardwareId = null;
            try
            {
                // An unknown or null device id falls through to a null return with lastError set.
                // Callers test for null and never catch.
                hardwareId = deviceIdMap[deviceId];
            }
            catch (ArgumentNullException)
            {
                lastError = new ErrorStatus(ErrorCode.DetectorNotFound, Resources.DetectorNotFound);
            }
            catch (KeyNotFoundException)
            {
                lastError = new ErrorStatus(ErrorCode.DetectorNotFound, Resources.DetectorNotFound);
            }

            return hardwareId;
        }

        private ErrorStatus lastError = ErrorStatus.Default;
        private int lastSpectrumIndex = -1;



        /// <summary>
        /// Constructor for the XSyncAcquisition that allows the XSyncAcquisition to be tested.
        /// </summary>
        /// <param name="mapSettings">Map settings for the XSyncAcquisitionController.</param>
        /// <param name="spectrumSettings">Spectrum settings for the spectrum controller. </param>
        /// <param name="spectrumController">Spectrum acquisition controller. </param>
        /// <param name="mapController">XSync map acquisition controller.</param>
        /// <param name="currentSpectrum">A spectrum.</param>
        internal XSyncAcquisition(IXSyncEdMapSettings mapSettings, IEdSpectrumSettings spectrumSettings,
            IEdSpectrumAcquisitionController spectrumController, IXSyncEdMapAcquisitionController mapController = null,
            IEdSpectrum currentSpectrum = null)
        {
            acquisitionSyncLock = new object();

            this.mapSettings = mapSettings;
            this.spectrumSettings = spectrumSettings;
            this.spectrumController = spectrumController;
            this.mapController = mapController;
            this.currentSpectrum = currentSpectrum;

            if (this.spectrumController != null)
            {
                this.spectrumController.ExperimentStarted += OnSpectrumControllerExperimentStarted;
                // When no start observer has been specified, the expectation is that
                // we are acquiring a spectrum and we are using the SpinWait function
                // to wait through acquisitionState transition into AcquiringSpectrum.
                acquisitionStartCondition = () =>
                    {
                        acquisitionState = AcquisitionState.AcquiringSpectrum;
                        return true;
                    };
            }

            if (this.mapController != null)
            {
                this.mapController.ExperimentStarting += OnMapControllerExperimentStarting;
                this.mapController.ExperimentStarted += OnMapControllerExperimentStarted;

                // When both controllers are given, this replaces the spectrum condition above.
                acquisitionStartCondition = () =>
                    {
                        acquisitionState = AcquisitionState.AcquiringMap;
                        return true;
                    };
            }

            log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        }

        /// <summary>
        /// Constructor that does not use a spectrum or spectrum image controller. Most useful for getting status information from EDS without changing any state.
        /// </summary>
        /// <param name="mapSettings">An IXSyncEdMapSetting that is connected to a valid EDS.</param>
        /// <param name="deviceIdMap">A map from device IDs to HardwareIDs.</param>
        /// <param name="hardwareIdMap">A map from HardwardIDs to device IDs.</param>
        /// <param name="monitor">A monitor controller.</param>
        /// <param name="detectorControl">A detector controller.</param>
        internal XSyncAcquisition(IXSyncEdMapSettings mapSettings, Dictionary<string, EdHardwareId> deviceIdMap = null, Dictionary<EdHardwareId, string> hardwareIdMap = null, IMonitoringController monitor = null, IEdDetectorControl[] detectorControl = null)
        {
            acquisitionSyncLock = new object();

            this.mapSettings = mapSettings;
            this.deviceIdMap = deviceIdMap;
            this.hardwareIdMap = hardwareIdMap;
            this.monitor = monitor;
            this.detectorControl = detectorControl;
            log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        }

        /// <summary>
        /// EDS energy range options (keV)
        /// </summary>
        /// <returns>Array of available energy ranges, in keV.</returns>
        public int[] EDS_GetEnergyRangeOptions()
        {
            return mapSettings.EdCapabilities.AllowedEnergyRanges.ToArray();
        }

        /// <summary>
        /// Set the energy range
        /// </summary>
        /// <param name="energyRange">Energy range to use.</param>
        /// <returns>true if the energy range is accepted, otherwise false.</returns>
        public bool EDS_SetEnergyRange(int energyRange)
        {
            // A rejected value leaves the current setting unchanged and records the reason in
            // lastError. The same rule holds for the other setters below.
            if (!mapSettings.EdCapabilities.AllowedEnergyRanges.Contains(energyRange))
            {
                string errorMessage = string.Format(CultureInfo.InvariantCulture, Resources.InvalidEnergyRange, energyRange);
                lastError = new ErrorStatus(ErrorCode.InvalidSetting, errorMessage);
                return false;
            }
            
            mapSettings.EdSettings.EnergyRange = energyRange;
            return true;
        }

        /// <summary>
        /// Process time tuning range.
        /// </summary>
        /// <returns>Processing time options in ns.</returns>
        public int[] EDS_GetProcessTimeOptions()
        {
            return mapSettings.EdCapabilities.AllowedProcessTimes.ToArray();
        }

        /// <summary>
        /// Set the required process time
        /// </summary>
        /// <param name="processTime">Process time in ns.</param>
        /// <returns>true if the process time is accepted, otherwise false.</returns>
        public bool EDS_SetProcessTime(int processTime)
        {
            if (!mapSettings.EdCapabilities.AllowedProcessTimes.Contains(processTime))
            {
                string errorMessage = string.Format(CultureInfo.InvariantCulture, Resources.InvalidProcessTime, processTime);
                lastError = new ErrorStatus(ErrorCode.InvalidSetting, errorMessage);
                return false;
            }

            mapSettings.EdSettings.ProcessTime = processTime;
            return true;
        }

        /// <summary>
        /// Number of channels options.
        /// </summary>
        /// <returns>An array of options for the number of channels. The return type will be a positive integer.</returns>
        public int[] EDS_GetNumberOfChannelsOptions()
        {
            return mapSettings.EdCapabilities.AllowedNumberOfChannels.ToArray();
        }

        /// <summary>
        /// Set the number of channels
        /// </summary>
        /// <param name="numberOfChannels">Number of channels.</param>
        /// <returns>true if the number of channels is accepted, otherwise false.</returns>
        public bool EDS_SetNumberOfChannels(int numberOfChannels)
        {
            if (!mapSettings.EdCapabilities.AllowedNumberOfChannels.Contains(numberOfChannels)) {
                string errorMessage = string.Format(CultureInfo.InvariantCulture, Resources.InvalidNumberOfChannels, numberOfChannels);
                lastError = new ErrorStatus(ErrorCode.InvalidSetting, errorMessage);
                return false;
            }

            mapSettings.EdSettings.NumberOfChannels = numberOfChannels;
            return true;
        }

        /// <summary>
        /// Set the acquisition time.
        /// </summary>
        /// <remarks>
        /// This API depends on the acquisition mode that is set.
        /// 
        /// If the acquisition mode is set to live time (AcquisitionMode = 2) then the acquisition time
        /// is the live time for which the data is collected. The amount of real time
        /// taken will depend on various settings.
        /// 
        /// If the acquisition mode is set to elapsed (AcquisitionMode = 1) then the acquisition time
        /// is that amount of real time in which the data is collected. The amount of livetime
        /// in which the data is collected will depend on various settings.
        /// </remarks>
        /// <param name="acquireTime">Acquisition time in [s]</param>
        /// <returns>true if the count time is accepted, otherwise false</returns>
        public bool EDS_SetAcquisitionTime(double acquireTime)
        {
            // No range check is made here. TimeSpan.FromSeconds throws ArgumentException for NaN.
            mapSettings.EdSettings.AcquisitionTime = TimeSpan.FromSeconds(acquireTime);
            return true;
        }

        /// <summary>
        /// Get the acquisition mode (preset by setting)
        /// </summary>
        /// <returns>Acquisition mode.</returns>
        public int EDS_GetAcquisitionMode()
        {
            // 1 and 2 are the numeric codes used over the COM interface. Any other mode set
            // internally throws instead of being mapped.
            switch (mapSettings.EdSettings.AcquisitionMode)
            {
                case EdAcquireMode.ElapsedTime:
                    return 1;
                case EdAcquireMode.LiveTime:
                    return 2;
                default:
                    throw new NotSupportedException("Acquisition Mode is set to an unsupported value");
            }
        }

        /// <summary>
        /// Choose the acquisition mode
        /// </summary>
        /// <param name="mode">Either live time mode or elapsed time mode.</param>
        public void EDS_SetAcquisitionMode(int mode)
        {
            switch (mode)
            {
                case 1:
                    mapSettings.EdSettings.AcquisitionMode = EdAcquireMode.ElapsedTime;
                    break;
                case 2:
                    mapSettings.EdSettings.AcquisitionMode = EdAcquireMode.LiveTime;
                    break;
                default:
                    // Only 1 or 2 are accepted. Any other value leaves the mode unchanged.
                    throw new ArgumentException("Acquisition Mode not recognised");
            }
        }

        /// <summary>
        /// Get the list of available devices.
        /// </summary>
        /// <returns></returns>
        public string[] EDS_AvailableDevices()
        {
            return deviceIdMap.Keys.ToArray();
        }

        /// <summary>
        /// Primary Device.
        /// </summary>
        /// <returns></returns>
        public string EDS_GetPrimaryDevice()
        {
            try
            {
                // A null PrimaryHardwareId raises ArgumentNullException and an unmapped one raises
                // KeyNotFoundException. Both end in the empty-string return below.
                return hardwareIdMap[mapSettings.EdSettings.PrimaryHardwareId];
            }
            catch (ArgumentNullException e)
            {
                lastError = new ErrorStatus(ErrorCode.InvalidSetting, e.Message);
            }
            catch (KeyNotFoundException e)
            {
                lastError = new ErrorStatus(ErrorCode.InvalidSetting, e.Message);
            }

           
            return string.Empty;
        }

        /// <summary>
        /// Set primary device
        /// </summary>
        /// <param name="deviceId">Device Id</param>
        /// <returns></returns>
        public bool EDS_SetPrimaryDevice(string deviceId)
        {
            var hardwareId = GetHardwareId(deviceId);
            
            if (hardwareId == null)
            {
                return false;
            }

            try
            {
                // The setter may throw InvalidOperationException, which is reported as false with
                // the message kept in lastError.
                mapSettings.EdSettings.PrimaryHardwareId = hardwareId;
                return true;
            } 
            catch (InvalidOperationException e)
            {
                lastError = new ErrorStatus(ErrorCode.InvalidSetting, e.Message);
            }

            return false;
        }


        /// <summary>
        /// A device can be enabled or disabled. If the device is disabled then no counts will be recorded from that device.
        /// </summary>
        /// <param name="deviceId">The name of the device. The device must be available</param>
        /// <returns>If the device is enabled it will return true otherwise it will return false.</returns>
        public bool EDS_IsDeviceEnabled(string deviceId)
        {
            var hardwareId = GetHardwareId(deviceId);
            if (hardwareId == null)
            {
                return false;
            }

            try
            {
                return mapSettings.EdSettings.IsHardwareEnabled[hardwareId];
            }
            catch (KeyNotFoundException e)
            {
                lastError = new ErrorStatus(ErrorCode.InvalidSetting, e.Message);
            }

            return false;
        }

        /// <summary>
        /// Set whether the device is enabled
        /// </summary>
        /// <param name="deviceId">The name of the device.</param>
        /// <param name="isEnabled">Whether to enable the device.</param>
        /// <returns></returns>
        public bool EDS_EnableDevice(string deviceId, bool isEnabled)
        {
            var hardwareId = GetHardwareId(deviceId);
            if (hardwareId == null)
            {
                return false;
            }

            try
            {
                mapSettings.EdSettings.EnableDevice(hardwareId, isEnabled);
                // This returns true only if the setting actually changed to the requested value
                // after EnableDevice.
                return mapSettings.EdSettings.IsHardwareEnabled[hardwareId] == isEnabled;
            }
            catch (KeyNotFoundException e)
            {
                lastError = new ErrorStatus(ErrorCode.InvalidSetting, e.Message);
            }

            return false;
        }

        private AcquisitionState acquisitionState;
        private Func<bool> acquisitionStartCondition;

        /// <summary>
        /// Start a spectrum acquisition
        /// </summary>
        /// <returns>
        /// true if the spectrum acquisition is started successfully.
        /// false if there was a AcquireInProgressException, a InvalidSettingsException or any other problem.
        /// </returns>
        public bool EDS_StartSpectrumAcquisition()
        {
            try
            {
                // The lock covers only the check and the move to StartingSpectrum, so two callers
                // cannot both pass the check. Both spectrum and spectrum-image states are checked.
                lock (acquisitionSyncLock)
                {
                    int spectrumIndex = -1;
                    if (EDS_IsAcquiring() || EDS_IsAcquiring(ref spectrumIndex))
                    {
                        lastError = new ErrorStatus(ErrorCode.AlreadyAcquiring, Resources.AlreadyAcquiring);
                        return false;
                    }

                    acquisitionState = AcquisitionState.StartingSpectrum;
                }
                // copy current the acquisition settings from the settings from the XSyncAcquire
                spectrumSettings.EdSettings.CopyFrom(mapSettings.EdSettings);

                IEdSpectrum spectrum = spectrumController.StartAcquisition(spectrumSettings);

                // store reference to the acquired spectrum
                SetCurrentSpectrum(spectrum);
                
                // This is reset because a spectrum run has no SI index.
                lastSpectrumIndex = -1;

                // Wait for the spectrum acquisition to start. This makes this call "blocking".
                // This delay is required because ExperimentStarted event handler for spectrum
                // controller (OnSpectrumControllerExperimentStarted) runs on a different
                // thread. The code variable "acquisitionState" is shared between this thread
                // and event handler thread.
                if (acquisitionStartCondition != null)
                {
                    // No timeout applies on this path. It relies on the condition returning true.
                    SpinWait.SpinUntil(acquisitionStartCondition);
                }
                else
                {
                    // acquisitionState is set to AcquiringSpectrum by the controller's started
                    // event. If that does not happen within 30 seconds, the check below fails.
                    SpinWait.SpinUntil(() => acquisitionState == AcquisitionState.AcquiringSpectrum, TimeSpan.FromSeconds(30));
                }

                // The outcome is judged only after the wait, which covers both a timeout and a
                // finish that already reset the state to Idle.
                if (acquisitionState != AcquisitionState.AcquiringSpectrum)
                {
                    log.Error("Timeout starting spectrum acquisition");
                    lastError = new ErrorStatus(ErrorCode.AcquisitionStartError, Resources.SpectrumAcquisitionUnableToStart);
                    acquisitionState = AcquisitionState.Idle;
                    return false;
                }

                return true;
            }
            catch (InvalidSettingsException ex)
            {
                lastError = new ErrorStatus(ErrorCode.SettingValidation, Resources.InvalidSpectrumAcquisitionSettings);
                log.Error("Invalid settings for spectrum acquisition", ex);
                acquisitionState = AcquisitionState.Idle;
                return false;
            }
            catch (AcquisitionStartException ex)
            {
                lastError = new ErrorStatus(ErrorCode.AcquisitionStartError, Resources.StartSpectrumAcquisitionError);
                log.Error("Unexpected error starting spectrum acquisition", ex);
                acquisitionState = AcquisitionState.Idle;
                return false;
            }
        }

        private void SetCurrentSpectrum(IEdSpectrum value)
        {
            IEdSpectrum oldSpectrum = currentSpectrum;
            oldSpectrum?.Dispose();
            currentSpectrum = value;
        }

        private void OnSpectrumControllerExperimentStarted(object sender, AcquisitionStartedEventArgs<IEdSpectrum> e)
        {
            // This runs on the controller's event thread and releases the SpinUntil in
            // EDS_StartSpectrumAcquisition.
            acquisitionState = AcquisitionState.AcquiringSpectrum;
        }

        private void OnSpectrumControllerExperimentFinished(object sender, AcquisitionFinishedEventArgs<IEdSpectrum> e)
        {
            if (e.Success)
            {
                log.DebugFormat("Spectrum acquisition for {0} completed successfully", e.Value.Id);
            }
            else
            {
                log.Error("Spectrum acquisition failed", e.Error);
                lastError = new ErrorStatus(ErrorCode.AcquisitionError, Resources.SpectrumAcquisitionFailed);
            }

            // The finished event always returns the state to Idle, whether the run succeeded or
            // failed.
            lock (acquisitionSyncLock)
            {
                acquisitionState = AcquisitionState.Idle;
            }
        }

        /// <summary>
        /// InAcquiring property
        /// </summary>
        /// <returns>true if acquiring, otherwise false</returns>
        public bool EDS_IsAcquiring()
        {
            // Map states are not counted here. Use the ref overload to cover spectrum-image runs.
            return acquisitionState == AcquisitionState.StartingSpectrum || acquisitionState == AcquisitionState.AcquiringSpectrum;
        }

        /// <summary>
        /// Stop the current acquisition
        /// </summary>
        /// <returns>true if successful, otherwise false</returns>
        public bool EDS_StopAcquisition()
        {
            try
            {
                // only stop the acquisition if it is acquiring.
                if (acquisitionState == AcquisitionState.StartingSpectrum || acquisitionState == AcquisitionState.AcquiringSpectrum)
                {
                    spectrumController.StopAcquisition();
                }
                else if (acquisitionState == AcquisitionState.StartingMap || acquisitionState == AcquisitionState.AcquiringMap)
                {
                    mapController.StopAcquisition();
                    // The field is copied to a local because the map-starting event can replace it
                    // on another thread.
                    EdMapProcessor mapProcessor = edMapProcessor;
                    mapProcessor?.Stop();
                }

                lock (acquisitionSyncLock)
                {
                    // The state is set to Idle even when the stop calls above return without
                    // effect.
                    acquisitionState = AcquisitionState.Idle;
                }

                lastSpectrumIndex = -1;
                return true;
            }
            catch (Exception ex)
            {
                lastError = new ErrorStatus(ErrorCode.AcquisitionStartError, Resources.StopAcquisitionError);
                log.Error("Unexpected error stopping acquisition", ex);
                return false;
            }
        }

        /// <summary>
        /// High Voltage is correctly applied to all EDS Spectrum Controllers 
        /// </summary>
        /// <returns>true if the Spectrum Controllers are ready to acquire, otherwise false</returns>
        public bool EDS_IsEdHardwareReady()
        {
            // copy current the acquisition settings from the settings from the XSyncAcquire
            spectrumSettings.EdSettings.CopyFrom(mapSettings.EdSettings);
            // Settings are copied first so the readiness check uses the current energy range,
            // process time and devices.
            return spectrumController.IsEdHardwareReady(spectrumSettings);
        }

        /// <summary>
        /// Start spectrum image acquisition. The spectrum image acquisition will acquire <paramref name="numberOfSpectra"/> spectra.
        /// </summary>
        /// <param name="numberOfSpectra">The number of spectra to acquire.</param>
        /// <returns>True if the acquisition started successfully, false if an error occurs</returns>
        public bool EDS_StartSIAcquisition(int numberOfSpectra)
        {
            // The count must be from 1 to 4096 * 4096. Anything else is rejected before the state
            // changes.
            if (numberOfSpectra < 1 || numberOfSpectra > MaximumNumberOfSpectra)
            {
                string errorMessage = string.Format(CultureInfo.InvariantCulture, Resources.InvalidNumberOfSpectra, numberOfSpectra);
                lastError = new ErrorStatus(ErrorCode.InvalidSetting, errorMessage);
                return false;
            }

            try
            {
                lock (acquisitionSyncLock) {
                    // lastSpectrumIndex is not used.
                    int lastSpectrumIndex = -1;
                    // The ref overload covers StartingMap and AcquiringMap. It may also move a
                    // finished map run to Idle before this check.
                    if (EDS_IsAcquiring() || EDS_IsAcquiring(ref lastSpectrumIndex))
                    {
                        lastError = new ErrorStatus(ErrorCode.AlreadyAcquiring, Resources.AlreadyAcquiring);
                        return false;
                    }

                    acquisitionState = AcquisitionState.StartingMap;
                }

                // NB: the use of the terms line, frame and chord in this context bears no relation to the definitions that Microscopy uses.

                // CorrectedSpectrum is computed from stage = 0 (line), beamLocations from 0 to numberOfCorrectedSpectra - 1
                // maximum number of beam locations per stage = 4096
                // frame = beamLocStart / beamLocationsPerFrame
                // chord.Index = beamLocStart % beamLocationsPerFrame
                // chord.Length = Math.Min(numberOfSpectra, beamLocationsPerFrame);


                List<Chord> lines = new List<Chord>();
                int remainingNumberOfSpectra = numberOfSpectra;
                const int beamLocationsPerFrame = 4096;
                // Each line holds up to 4096 beam locations. For example, 10000 spectra gives
                // Ceiling(10000 / 4096) = 3 lines, with lengths 4096, 4096 and 1808.
                int numberOfLines = (int)Math.Ceiling((double)numberOfSpectra / beamLocationsPerFrame);
                for (int lineIndex = 0; lineIndex < numberOfLines; lineIndex++)
                {
                    // The Math.Min call trims only the last line. Every earlier line gets the full
                    // 4096.
                    lines.Add(new Chord(0, lineIndex, Math.Min(remainingNumberOfSpectra, beamLocationsPerFrame)));
                    // After the last line this can go to zero or below, but the loop ends there,
                    // so the value is never read again.
                    remainingNumberOfSpectra -= beamLocationsPerFrame;
                }

                ChordList chordList = new ChordList(lines, PixelSize);
                // The region is written into mapSettings before StartAcquisition. Later runs reuse
                // the same settings object with a new region.
                mapSettings.XSyncSettings.AcquisitionRegion.CreateChordListRegion(chordList);

                // The controller raises ExperimentStarting, which creates the map processor, and
                // then ExperimentStarted, which sets AcquiringMap.
                mapController.StartAcquisition(mapSettings);

                // The class field is reset here. The local above only receives the overload's
                // output.
                lastSpectrumIndex = -1;

                // Wait for the spectrum acquisition to start. This makes this call "blocking"
                if (acquisitionStartCondition != null)
                {
                    SpinWait.SpinUntil(acquisitionStartCondition);
                }
                else
                {
                    // This waits up to 30 seconds for OnMapControllerExperimentStarted to set
                    // AcquiringMap.
                    SpinWait.SpinUntil(() => acquisitionState == AcquisitionState.AcquiringMap, TimeSpan.FromSeconds(30));
                }

                if (acquisitionState != AcquisitionState.AcquiringMap)
                {
                    log.Error("Timeout starting spectrum image acquisition");
                    lastError = new ErrorStatus(ErrorCode.AcquisitionStartError, Resources.SpectrumImageAcquisitionUnableToStart);

                    acquisitionState = AcquisitionState.Idle;
                    return false;
                }

                return true;
            }
            catch (InvalidSettingsException ex)
            {
                lastError = new ErrorStatus(ErrorCode.SettingValidation, Resources.InvalidSpectrumImageAcquisitionSettings);
                log.Error("Invalid settings for spectrum image acquisition", ex);
                acquisitionState = AcquisitionState.Idle;
                return false;
            }
            catch (AcquisitionStartException ex)
            {
                lastError = new ErrorStatus(ErrorCode.AcquisitionStartError, Resources.StartSpectrumImageAcquisitionError);
                log.Error("Unexpected error starting spectrum image acquisition", ex);
                acquisitionState = AcquisitionState.Idle;
                return false;
            }
        }
        
        /// <summary>
        /// The total is the sum of chord lengths, so it equals the numberOfSpectra passed to
        /// EDS_StartSIAcquisition when the region came from there.
        /// </summary>
        private void OnMapControllerExperimentStarting(object sender, AcquisitionStartingEventArgs<IEdMapAcquisitionData> e)
        {
            IEdMap spectrumImage = e.Value.EdMap;
            IChordListRegion chordListRegion = spectrumImage.Region as IChordListRegion;
            int totalNumberOfSpectra = chordListRegion.ChordList.Sum(i => i.Length);

            log.DebugFormat("Starting spectrum image acquisition for {0} : number of spectra : {1}", spectrumImage.Id, totalNumberOfSpectra);

            // The old map is deleted and disposed before the new processor replaces the old one.
            SetCurrentMap(spectrumImage);
            SetEdMapProcessor(new EdMapProcessor(spectrumImage, totalNumberOfSpectra));
        }

        private EdMapProcessor edMapProcessor;

        private void OnMapControllerExperimentStarted(object sender, AcquisitionStartedEventArgs<IEdMapAcquisitionData> e)
        {
            acquisitionState = AcquisitionState.AcquiringMap;
        }

        /// <summary>
        /// The state is not reset here. A map run returns to Idle through EDS_IsAcquiring(ref) once
        /// the processor reports IsFinished, or through EDS_StopAcquisition.
        /// </summary>
        private void OnMapControllerExperimentFinished(object sender, AcquisitionFinishedEventArgs<IEdMapAcquisitionData> e)
        {
            if (e.Success)
            {
                log.DebugFormat("Spectrum Image acquisition for {0} completed successfully", e.Value.EdMap.Id);
            }
            else
            {
                log.Error("Spectrum Image acquisition failed", e.Error);
                lastError = new ErrorStatus(ErrorCode.AcquisitionError, Resources.SpectrumImageAcquisitionFailed);
            }
        }

        private void SetEdMapProcessor(EdMapProcessor value)
        {
            // The old processor is disposed before the field is replaced, so a reader holding the
            // old reference may find it disposed.
            EdMapProcessor oldEdMapProcessor = edMapProcessor;
            oldEdMapProcessor?.Dispose();
            edMapProcessor = value;
        }

        private void SetCurrentMap(IEdMap value)
        {
            IEdMap oldCurrentMap = currentMap;

            if (oldCurrentMap != null)
            {
                // The old map is removed from the controller as well as disposed, so only the
                // latest map is kept.
                mapController.Delete(oldCurrentMap);
                oldCurrentMap.Dispose();
            }

            currentMap = value;
        }

        /// <summary>
        /// Get the accumulated data.
        /// </summary>
        /// <param name="spectrumData">Array to receive the data.</param>
        /// <param name="realTime">Variable to receive the real time [s].</param>
        /// <param name="liveTime">Variable to receive the live time [s].</param>
        /// <param name="zeroChannelValue">Parameter to receive the zeroChannelValue [keV].</param>
        /// <returns>True if the array is successfully filled with data, false if an error occurred.</returns>
        public bool EDS_GetSpectrumData(ref int[] spectrumData, ref double realTime, ref double liveTime, ref double zeroChannelValue)
        {
            if (spectrumData == null)
            {
                lastError = new ErrorStatus(ErrorCode.DataError, Resources.SpectrumArrayIsNull);
                return false;
            }

            IEdSpectrum spectrum = null;
            lock (acquisitionSyncLock)
            {
                spectrum = currentSpectrum;
            }

            if (spectrum == null)
            {
                lastError = new ErrorStatus(ErrorCode.DataError, Resources.CurrentSpectrumIsNull);
                return false;
            }

            // A larger array is accepted. Only the first NumberOfChannels entries are filled.
            if (spectrumData.Length < spectrum.NumberOfChannels)
            {
                lastError = new ErrorStatus(ErrorCode.DataError, Resources.SpectrumArrayTooSmall);
                return false;
            }

            spectrum.GetChannelData(spectrumData);
            realTime = spectrum.RealTimeSeconds;
            liveTime = spectrum.LiveTimeSeconds;
            zeroChannelValue = spectrum.ZeroChannelValue;

            return true;
        }

        /// <summary>
        /// Spectrum Image acquisition data for a specified index range.
        /// </summary>
        /// <remarks>In this implementation, the startIndex is ignored and the data is always returned from the first spectrum.</remarks>>
        /// <param name="startIndex">The start index.</param>
        /// <param name="endIndex">The end index.</param>
        /// <param name="spectrumData">Array holding the output result.</param>
        /// <param name="livetimes">Variable to receive the live times [s].</param>
        /// <param name="realtimes">Variable to receive the real times [s]..</param>
        /// <param name="zeroChannelValue">Variable to receive the zero channel value [keV].</param>
        /// <returns>True if the data is available, otherwise false if an error occurred.</returns>
        public bool EDS_GetSIAcquisitionData(int startIndex, int endIndex, ref int[] spectrumData, ref double[] livetimes,
            ref double[] realtimes, ref double zeroChannelValue)
        {
            // The processor is taken once into a local so a concurrent replacement does not affect
            // this call.
            EdMapProcessor mapProcessor = edMapProcessor;
            if (mapProcessor == null)
            {
                lastError = new ErrorStatus(ErrorCode.DataError, Resources.SpectrumImageProcessorIsNull);
                return false;
            }

            try
            {
                mapProcessor.GetCorrectedSpectra(startIndex, endIndex, spectrumData, livetimes, realtimes, ref zeroChannelValue);
                return true;
            }
            catch (Exception ex)
            {
                // Any processor failure, including bad indexes or arrays, is reported as false
                // with its message in lastError.
                lastError = new ErrorStatus(ErrorCode.DataError, ex.Message);
                log.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// isAcquiringX
        /// </summary>
        /// <param name="lastSpectrumIndex"> variable to receive the zero based index to the latest acquired spectrum in the current SI acquisition; -1 if there has been no acquisition.</param>
        public bool EDS_IsAcquiring(ref int lastSpectrumIndex)
        {
            // The cached index is returned first, so callers still get a value when the state is
            // not a map state.
            lastSpectrumIndex = this.lastSpectrumIndex;

            if (acquisitionState == AcquisitionState.StartingMap)
            {
                return true;
            }

            // In AcquiringMap with no processor yet, this returns false and leaves the state
            // unchanged.
            if (acquisitionState == AcquisitionState.AcquiringMap)
            {
                EdMapProcessor mapProcessor = edMapProcessor;
                if (mapProcessor != null)
                {
                    if (mapProcessor.IsFinished)
                    {
                        // The final index is cached before the state goes to Idle, so later calls
                        // still report it.
                        this.lastSpectrumIndex = mapProcessor.LastCorrectedSpectrumIndex;


                        lock (acquisitionSyncLock)
                        {
                            acquisitionState = AcquisitionState.Idle;
                        }

                        lastSpectrumIndex = this.lastSpectrumIndex;
                        return false;
                    }
                    
                    this.lastSpectrumIndex = mapProcessor.LastCorrectedSpectrumIndex;
                    lastSpectrumIndex = this.lastSpectrumIndex;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Get last error message
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public int EDS_GetLastError(ref string message)
        {
            // lastError is never cleared here. It keeps the most recent failure until another one
            // replaces it.
            message = lastError.Message;
            return (int)lastError.Code;
        }

        /// <summary>
        /// Get the count rate for the specified device.
        /// </summary>
        /// <param name="deviceId">The device name. The device should be available.</param>
        /// <returns>The input counts per second averaged over the duration of the acquisition.</returns>
        public int EDS_GetCountRate(string deviceId)
        {
            var hardwareId = GetHardwareId(deviceId);

            if (hardwareId == null)
            {
                log.Error("Hardware Id is null");
                return 0;
            }

            if (string.IsNullOrEmpty(hardwareId.EdDeviceId))
            {
                log.Error("Device Id is null or empty");
                lastError = new ErrorStatus(ErrorCode.DetectorNotFound, Resources.DetectorNotFound);
                return 0;
            }

            // Monitor status is keyed by the full EdDeviceId, not by the shortened id callers use.
            if (!monitor.EdStatus.ContainsKey(hardwareId.EdDeviceId))
            {
                log.ErrorFormat(CultureInfo.InvariantCulture, "Device Id is not recognised : {0}", hardwareId.EdDeviceId);
                lastError = new ErrorStatus(ErrorCode.DetectorNotFound, Resources.DetectorNotFound);
                return 0;
            }

            IEdDeviceStatus monitorStatus = monitor.EdStatus[hardwareId.EdDeviceId];
            if (monitorStatus == null)
            {
                log.ErrorFormat(CultureInfo.InvariantCulture, "Monitor status not found for : {0}", hardwareId.EdDeviceId);
                lastError = new ErrorStatus(ErrorCode.DetectorNotFound, Resources.DetectorNotFound);
                return 0;
            }

            // Any failure path above returns 0, which looks the same as a real zero rate. Check
            // EDS_GetLastError to tell them apart.
            return monitorStatus.OutputRate;
        }

        /// <summary>
        /// GetDeadTime
        /// </summary>
        /// <param name="deviceId">The device name. The device should be available.</param>
        /// <returns>The percentage of time the input processing electronronics were unable to process detection events during the acquisition.</returns>
        public double EDS_GetDeadTime(string deviceId)
        {
            var hardwareId = GetHardwareId(deviceId);

            if (hardwareId == null)
            {
                log.Error("Hardware Id is null");
                return 0;
            }

            if (string.IsNullOrEmpty(hardwareId.EdDeviceId))
            {
                log.Error("Device Id is null or empty");
                lastError = new ErrorStatus(ErrorCode.DetectorNotFound, Resources.DetectorNotFound);
                return 0;
            }

            if (!monitor.EdStatus.ContainsKey(hardwareId.EdDeviceId))
            {
                log.ErrorFormat(CultureInfo.InvariantCulture, "Device Id is not recognised : {0}", hardwareId.EdDeviceId);
                lastError = new ErrorStatus(ErrorCode.DetectorNotFound, Resources.DetectorNotFound);
                return 0;
            }

            IEdDeviceStatus monitorStatus = monitor.EdStatus[hardwareId.EdDeviceId];
            if (monitorStatus == null)
            {
                log.ErrorFormat(CultureInfo.InvariantCulture, "Monitor status not found for : {0}", hardwareId.EdDeviceId);
                lastError = new ErrorStatus(ErrorCode.DetectorNotFound, Resources.DetectorNotFound);
                return 0;
            }

            // As with the count rate, a 0 returned on failure looks the same as a real zero.
            return monitorStatus.DeadTime;
        }

        private ISlideControl GetSlideControl(string deviceId)
        {
            var hardwareId = GetHardwareId(deviceId);
            if (hardwareId == null)
            {
                log.Error("Hardware Id is null");
                return null;
            }

            // The first detector whose slide has this hardware id is used.
            ISlideControl slideControl = detectorControl
                .Select(i => i.SlideControl)
                .Where(i => i.HardwareId == hardwareId)
                .FirstOrDefault();

            if (slideControl == null)
            {
                log.ErrorFormat(CultureInfo.InvariantCulture, "Slide control not found for : {0}", hardwareId.DetectorDeviceId);
                lastError = new ErrorStatus(ErrorCode.DetectorNotFound, Resources.DetectorNotFound);
            }

            return slideControl;
        }

        /// <summary>
        /// Indicate if a detector is insertable or retractable
        /// </summary>
        /// <param name="deviceId">The device name. The device should be available.</param>
        /// <returns>True if the detector is insertable. false if not insertable</returns>
        public bool EDS_GetDetectorIsInsertable(string deviceId)
        {
            ISlideControl slideControl = GetSlideControl(deviceId);
            if (slideControl == null)
            {
                return false;
            }

            return slideControl.Capabilities.HasMotorControl;
        }

        /// <summary>
        /// Return the current status of the detector (inserted or not inserted);
        /// </summary>
        /// <param name="deviceId">The device name. The device should be available.</param>
        /// <returns>True if the detector is inserted. False if not inserted.</returns>
        public bool EDS_GetDetectorIsInserted(string deviceId)
        {
            ISlideControl slideControl = GetSlideControl(deviceId);
            if (slideControl == null)
            {
                return false;
            }

            return slideControl.Status.PositionState == DetectorSlidePositionState.Inserted;
        }


        /// <summary>
        /// Request a detector insert or retract
        /// </summary>
        /// <param name="deviceId">The device name. The device should be available.</param>
        /// <param name="isInserted">Request insert or retract</param>
        /// <returns>True if the request has been accepted. False if the request was denied.</returns>
        public bool EDS_SetDetectorIsInserted(string deviceId, bool isInserted)
        {
            ISlideControl slideControl = GetSlideControl(deviceId);
            if (slideControl == null)
            {
                return false;
            }

            try
            {
                
                if (slideControl.Capabilities.HasMotorControl)
                {
                    // Try to drive in
                    if (isInserted)
                    {
                        // A slide that is already inserted or already driving in counts as
                        // accepted, and no command is sent.
                        if ((slideControl.Status.PositionState == DetectorSlidePositionState.Inserted) ||
                            (slideControl.Status.Activity == DetectorSlideActivity.DrivingIn))
                        {
                            return true;
                        }

                        if (slideControl.CanDriveIn())
                        {
                            slideControl.DriveIn();
                            return true;
                        }
                    }

                    // Try to drive out
                    if (!isInserted)
                    {
                        // Retracted, Full and driving out all count as out, so no command is sent.
                        if ((slideControl.Status.PositionState == DetectorSlidePositionState.Retracted) ||
                            (slideControl.Status.PositionState == DetectorSlidePositionState.Full) ||
                            (slideControl.Status.Activity == DetectorSlideActivity.DrivingOut))
                        {
                            return true;
                        }

                        if (slideControl.CanDriveOut())
                        {
                            slideControl.DriveOut();
                            return true;
                        }
                    }
                }

                // This is reached when there is no motor or the slide cannot move. The detector's
                // own status description is kept as the reason, and false is returned.
                var hardwareId = GetHardwareId(deviceId);
                if (hardwareId != null)
                {
                    IEdDetectorControl detectorControl = this.detectorControl
                        .Where(i => i.SlideControl.HardwareId == hardwareId)
                        .FirstOrDefault();

                    if (detectorControl != null)
                    {
                        lastError = new ErrorStatus(ErrorCode.DetectorControl, detectorControl.DetectorStatus.StatusDescription);
                    }
                }
            }
            catch (DetectorControlException ex)
            {
                log.Error(ex);
                // Controller failures are logged and reported as false instead of being thrown to
                // the COM caller.
                lastError = new ErrorStatus(ErrorCode.DetectorControl, Resources.ErrorSettingSlide);
            }


            return false;
        }
    }
}
