using System;
using NORVOLOR.Extender.Data.Ed;

namespace NORVOLOR.Extender.Acquisition.Ed
{
    /// <summary>
    /// Acquires ED spectra: each runs until its acquisition time, in the settings' time mode,
    /// or until stopped. Between <see cref="BeginMultipleAcquisition"/> and
    /// <see cref="EndMultipleAcquisition"/>, spectra started while one runs are queued.
    /// </summary>
    public interface IEdSpectrumAcquisitionController
    {
        /// <summary>Raised, on the acquisition's thread, when counting begins.</summary>
        event EventHandler<AcquisitionStartedEventArgs<IEdSpectrum>> ExperimentStarted;

        /// <summary>Raised, on the acquisition's thread, when the acquisition has ended.</summary>
        event EventHandler<AcquisitionFinishedEventArgs<IEdSpectrum>> ExperimentFinished;

        /// <summary>Gets a value indicating whether a spectrum is being acquired or waits in the queue.</summary>
        bool IsAcquiring { get; }

        /// <summary>
        /// Starts acquiring a spectrum, or queues it while another runs between
        /// <see cref="BeginMultipleAcquisition"/> and <see cref="EndMultipleAcquisition"/>.
        /// </summary>
        /// <param name="settings">The settings, checked against the hardware.</param>
        /// <returns>The spectrum, filling as the acquisition runs.</returns>
        /// <exception cref="InvalidSettingsException">The hardware cannot do what the settings ask.</exception>
        /// <exception cref="AcquisitionStartException">The hardware is busy or refused the settings.</exception>
        IEdSpectrum StartAcquisition(IEdSpectrumSettings settings);

        /// <summary>
        /// Goes on acquiring into a spectrum of this API until its times reach the acquisition time.
        /// </summary>
        /// <param name="settings">The settings; the spectrum's channel count must match them.</param>
        /// <param name="spectrum">The spectrum to add to.</param>
        /// <exception cref="ArgumentException">The spectrum cannot take the settings' data.</exception>
        void ResumeAcquisition(IEdSpectrumSettings settings, IEdSpectrum spectrum);

        /// <summary>
        /// Stops the acquisition, if one runs, and waits for it to finish; queued spectra follow.
        /// </summary>
        void StopAcquisition();

        /// <summary>
        /// Lets spectra started while one runs wait in a queue.
        /// </summary>
        void BeginMultipleAcquisition();

        /// <summary>
        /// Ends queueing: a spectrum started while one runs is refused again.
        /// </summary>
        void EndMultipleAcquisition();

        /// <summary>
        /// Tells whether every enabled device can count, its high voltage on.
        /// </summary>
        /// <param name="settings">The settings naming the enabled devices.</param>
        /// <returns>true if the hardware is ready.</returns>
        bool IsEdHardwareReady(IEdSpectrumSettings settings);
    }
}
