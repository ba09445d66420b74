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
    }
}
