using log4net;
using NORVOLOR.Mustang.Interlocking;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Management.SoftwareInterlocking
{
    /// <remarks>
    /// The software interlock works by the instantiating component registering the interlocked device
    /// </remarks>
    public sealed class SoftwareInterlock : IDisposable
    {
        /// <summary>
        /// The logger is named after the declaring type, found through reflection rather than
        /// typeof.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly object syncLock = new();
        private readonly string detectorId;
        /// <summary>
        /// This is static, so every interlock instance shares one manager, created on first use.
        /// </summary>
        private static DetectorManager? detectorManager;
        private readonly IDetectorCondition detectorCondition;
        private readonly Dictionary<EInterlockAction, Action?> interlockActions;
        private ISoftwareInterlockedDetector? device;

        /// <summary>
        /// Instantiate a SoftwareInterlock instance with the given ID
        /// </summary>
        /// <param name="deviceId">ID of the device to interlock</param>
        public SoftwareInterlock(string deviceId)
        {
            detectorId = deviceId;
            interlockActions = new();
            // Initially, delegate are nulled
            foreach (EInterlockAction action in Enum.GetValues(typeof(EInterlockAction)))
                interlockActions.Add(action, null);
            // This registers a condition with the shared manager under the device ID. Dispose
            // removes it again using the same ID.
            detectorCondition = DetectorRegistration.AddDetectorCondition(deviceId);
            // Only a change to CurrentState triggers the interlock actions. Other property changes
            // are filtered out in the handler.
            detectorCondition.InterlockCondition.PropertyChanged += new PropertyChangedEventHandler(DetectorInterlockConditionPropertyChanged);
        }

        /// <summary>
        /// The Device Manager (no UI)
        /// </summary>
        private static DetectorManager DetectorRegistration
        {
            get
            {
                detectorManager ??= new();
                return detectorManager;
            }
        }

        /// <summary>
        /// Handles all interlock actions, so they are triggered only once per interlock
        /// and are not re-triggered by requery to update visibility
        /// </summary>
        private void OnInterlockStateChanged()
        {
            // An exception from any action is logged and swallowed. Because of this, a failing
            // earlier action stops the later ones in the same call.
            try
            {
                // Holding the lock stops the actions from being replaced through the indexer while
                // they run.
                lock (syncLock)
                {
                    // The state-changed action runs on every state change, including a change to
                    // Unknown or NotInterlocked.
                    interlockActions[EInterlockAction.InterlockStateChangedAction]?.Invoke();

                    if (detectorCondition.InterlockCondition.CurrentState == EConditionState.Interlocked)
                    {
                        // The order here is stop, then extract, then standby. Each step runs only
                        // if a delegate is set.
                        interlockActions[EInterlockAction.StopStageAction]?.Invoke();
                        interlockActions[EInterlockAction.ExtractStageAction]?.Invoke();
                        interlockActions[EInterlockAction.SetStandbyAction]?.Invoke();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("Exception in OnInterlockStateChanged", ex);
            }
        }

        /// <summary>
        /// Whether the detector is currently interlocked
        /// </summary>
        public bool IsInterlocked
        {
            get
            {
                var interlock = false;
                // Unknown is treated as not interlocked, so InterlockedExecute still runs actions
                // in that state.
                switch (detectorCondition.InterlockCondition.CurrentState)
                {
                    case EConditionState.Interlocked:
                        interlock = true;
                        break;
                    case EConditionState.NotInterlocked:
                        interlock = false;
                        break;
                    case EConditionState.Unknown:
                    default:
                        interlock = false;
                        break;
                }
                return interlock;
            }
        }

        /// <summary>
        /// Indexer for the actions
        /// </summary>
        /// <param name="iAction"></param>
        /// <returns></returns>
        public Action this[EInterlockAction iAction]
        {
            get
            {
                lock (syncLock)
                {
                    // The constructor fills every enum value, so the null branch is reached only
                    // for a value outside the enum.
                    if (interlockActions.ContainsKey(iAction))
                        return interlockActions[iAction];
                    else
                        return null;
                }
            }
            set
            {
                lock (syncLock)
                {
                    // Setting null clears an action without removing its key.
                    if (interlockActions.ContainsKey(iAction))
                        interlockActions[iAction] = value;
                    else
                        interlockActions.Add(iAction, value);
                }
            }
        }

        [CLSCompliant(false)]
        public void RegisterInterlockedDevice(ISoftwareInterlockedDetector deviceToInterlock)
        {
            // Register only once
            if (device != null)
                return;

            // Set internal reference to allow querying successfully
            device = deviceToInterlock;
            // Initial Interlock condition
            UpdateDetectorState();
        }

        /// <summary>
        /// This does nothing until a device is registered. Otherwise it copies the device's safe
        /// and slide states into the shared condition.
        /// </summary>
        public void UpdateDetectorState()
        {
            if (device == null)
                return;
            // Setting these may change CurrentState and so fire OnInterlockStateChanged on this
            // thread. The state that leaves the interlock is set first, so that no interlocked
            // state shows between the two.
            if (device.GetInterlockedSlideState == false)
                detectorCondition.InsertionState = false;
            detectorCondition.SafeState = device.GetSafeState;
            detectorCondition.InsertionState = device.GetInterlockedSlideState;
        }

        private void DetectorInterlockConditionPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentState")
                OnInterlockStateChanged();
        }

        /// <summary>
        /// The state is checked once and not under the lock, so it can change while the action
        /// runs.
        /// </summary>
        public void InterlockedExecute(Action action)
        {
            if (detectorCondition.InterlockCondition.CurrentState != EConditionState.Interlocked)
                action.Invoke();
        }

        #region IDisposable Support

        private bool disposedValue = false;

        /// <summary>
        /// Only the first call does any work. The manager entry is removed and the delegates are
        /// cleared, but the keys are kept.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Unmaps the event handler
                    if (detectorCondition != null && detectorCondition.InterlockCondition != null)
                        detectorCondition.InterlockCondition.PropertyChanged -= new PropertyChangedEventHandler(DetectorInterlockConditionPropertyChanged);

                    // Remove device mapping from manager
                    DetectorRegistration.RemoveDetectorCondition(detectorId);
                    // Remove references to the action delegates
                    lock (syncLock)
                        foreach (var action in interlockActions.Keys.ToList())
                            interlockActions[action] = null;

                }
                disposedValue = true;
            }
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
