using System;
using NORVOLOR.Extender.Data.Ed;

namespace NORVOLOR.Extender.Acquisition.Ed
{
    /// <summary>
    /// Acquires ED spectra: each runs until its acquisition time, in the settings' time mode,
    /// or until stopped.
    /// </summary>
    public interface IEdSpectrumAcquisitionController
    {
        /// <summary>Raised, on the acquisition's thread, when counting begins.</summary>
        event EventHandler<AcquisitionStartedEventArgs<IEdSpectrum>> ExperimentStarted;

        /// <summary>Raised, on the acquisition's thread, when the acquisition has ended.</summary>
        event EventHandler<AcquisitionFinishedEventArgs<IEdSpectrum>> ExperimentFinished;

        /// <summary>
        /// Starts acquiring a spectrum.
        /// </summary>
        /// <param name="settings">The settings, checked against the hardware.</param>
        /// <returns>The spectrum, filling as the acquisition runs.</returns>
        /// <exception cref="InvalidSettingsException">The hardware cannot do what the settings ask.</exception>
        /// <exception cref="AcquisitionStartException">The hardware is busy or refused the settings.</exception>
        IEdSpectrum StartAcquisition(IEdSpectrumSettings settings);

        /// <summary>
        /// Stops the acquisition, if one runs, and waits for it to finish.
        /// </summary>
        void StopAcquisition();

        /// <summary>
        /// Tells whether every enabled device can count, its high voltage on.
        /// </summary>
        /// <param name="settings">The settings naming the enabled devices.</param>
        /// <returns>true if the hardware is ready.</returns>
        bool IsEdHardwareReady(IEdSpectrumSettings settings);
    }
}
