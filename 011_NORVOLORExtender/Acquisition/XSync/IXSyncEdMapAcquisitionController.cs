using System;
using NORVOLOR.Extender.Data.Ed;

namespace NORVOLOR.Extender.Acquisition.XSync
{
    /// <summary>
    /// Acquires ED maps pixel by pixel as the microscope's scan moves the beam over the region.
    /// </summary>
    public interface IXSyncEdMapAcquisitionController
    {
        /// <summary>Raised, before any data arrives, with the data the acquisition will fill.</summary>
        event EventHandler<AcquisitionStartingEventArgs<IEdMapAcquisitionData>> ExperimentStarting;

        /// <summary>Raised, on the acquisition's thread, when the scan begins.</summary>
        event EventHandler<AcquisitionStartedEventArgs<IEdMapAcquisitionData>> ExperimentStarted;

        /// <summary>Raised, on the acquisition's thread, when the acquisition has ended.</summary>
        event EventHandler<AcquisitionFinishedEventArgs<IEdMapAcquisitionData>> ExperimentFinished;

        /// <summary>Raised when the acquisition pauses, as the scan was paused.</summary>
        event EventHandler<PauseScanEventArgs> PauseRequested;

        /// <summary>Raised when the acquisition resumes, as the scan was resumed.</summary>
        event EventHandler<ResumeScanEventArgs> ResumeRequested;

        /// <summary>Raised, on the acquisition's thread, when a frame has been scanned.</summary>
        event EventHandler<FrameCompletedEventArgs> FrameCompleted;

        /// <summary>
        /// Starts acquiring a map of the settings' region.
        /// </summary>
        /// <param name="settings">The settings, checked against the hardware.</param>
        /// <returns>The map data, filling line by line.</returns>
        /// <exception cref="InvalidSettingsException">The settings ask for what cannot be done.</exception>
        /// <exception cref="AcquisitionStartException">The hardware is busy or refused the settings.</exception>
        IEdMapAcquisitionData StartAcquisition(IXSyncEdMapSettings settings);

        /// <summary>
        /// Stops the acquisition, if one runs, and waits for it to finish.
        /// </summary>
        void StopAcquisition();

        /// <summary>
        /// Removes a map from those this controller keeps, releasing its data.
        /// </summary>
        /// <param name="map">The map.</param>
        void Delete(IEdMap map);

        /// <summary>
        /// Tells the acquisition that the microscope's scan has paused or resumed: the acquisition
        /// waits at the next line until it resumes.
        /// </summary>
        /// <param name="isPaused">Whether the scan is paused.</param>
        void NotifyPauseResume(bool isPaused);

        /// <summary>
        /// Gets the synchronisation's counters and state now.
        /// </summary>
        /// <returns>The diagnostics.</returns>
        IXSyncDiagnostics GetDiagnostics();
    }
}
