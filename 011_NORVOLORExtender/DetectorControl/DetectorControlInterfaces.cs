using System;

namespace NORVOLOR.Extender.DetectorControl
{
    /// <summary>
    /// The cooling of a detector's sensor.
    /// </summary>
    public interface IThermalStatus
    {
        /// <summary>Gets the cooling's state.</summary>
        DetectorOperatingState OperatingState { get; }
    }

    /// <summary>
    /// Control of a detector's cooling.
    /// </summary>
    public interface IThermalControl
    {
        /// <summary>Raised when the cooling's state changes.</summary>
        event EventHandler StatusChanged;

        /// <summary>Gets the cooling's state now.</summary>
        IThermalStatus Status { get; }

        /// <summary>Tells whether cooling can start now.</summary>
        /// <returns>true in standby.</returns>
        bool CanEnterAutomaticMode();

        /// <summary>Tells whether cooling can stop now.</summary>
        /// <returns>true unless in standby.</returns>
        bool CanEnterStandbyMode();

        /// <summary>Starts cooling: the detector operates once cold.</summary>
        /// <exception cref="DetectorControlException">The detector refused.</exception>
        void EnterAutomaticMode();

        /// <summary>Stops cooling.</summary>
        /// <exception cref="DetectorControlException">The detector refused.</exception>
        void EnterStandbyMode();
    }

    /// <summary>
    /// A detector shutter's state.
    /// </summary>
    public interface IShutterStatus
    {
        /// <summary>Gets a value indicating whether the shutter works.</summary>
        bool Enabled { get; }

        /// <summary>Gets the shutter's state.</summary>
        DetectorShutterState State { get; }
    }

    /// <summary>
    /// Control of a detector's shutter.
    /// </summary>
    public interface IShutterControl
    {
        /// <summary>Raised when the shutter's state changes.</summary>
        event EventHandler StatusChanged;

        /// <summary>Gets the shutter's state now.</summary>
        IShutterStatus Status { get; }

        /// <summary>Tells whether the shutter can open now.</summary>
        /// <returns>true unless open.</returns>
        bool CanOpenShutter();

        /// <summary>Tells whether the shutter can close now.</summary>
        /// <returns>true if open.</returns>
        bool CanCloseShutter();

        /// <summary>Opens the shutter.</summary>
        /// <exception cref="DetectorControlException">The detector refused.</exception>
        void OpenShutter();

        /// <summary>Closes the shutter.</summary>
        /// <exception cref="DetectorControlException">The detector refused.</exception>
        void CloseShutter();
    }

    /// <summary>
    /// A detector's overload protection.
    /// </summary>
    public interface IOverloadStatus
    {
        /// <summary>Gets a value indicating whether the protection is on.</summary>
        bool OverloadDetectionEnabled { get; }

        /// <summary>Gets how long the count rate must be too high, in seconds.</summary>
        float OverloadDelay { get; }

        /// <summary>Gets the input count rate that is too high, in counts per second.</summary>
        float OverloadThreshold { get; }

        /// <summary>Gets the state of the low magnification interlock.</summary>
        LowMagInterlock LowMagInterlock { get; }
    }

    /// <summary>
    /// Control of a detector's overload protection: on, it closes the shutter when the input
    /// count rate stays above the threshold for the delay.
    /// </summary>
    public interface IOverloadControl
    {
        /// <summary>Raised when the protection's state changes.</summary>
        event EventHandler StatusChanged;

        /// <summary>Gets the protection's state now.</summary>
        IOverloadStatus Status { get; }

        /// <summary>Tells whether the protection can be switched.</summary>
        /// <returns>true if the detector has a shutter.</returns>
        bool CanToggleOverloadDetection();

        /// <summary>Switches the protection on or off.</summary>
        /// <param name="enable">Whether it is on.</param>
        /// <exception cref="DetectorControlException">The detector refused.</exception>
        void ToggleOverloadDetection(bool enable);

        /// <summary>Tells whether a delay can be set.</summary>
        /// <param name="value">The delay in seconds.</param>
        /// <returns>true from 0 to 10 s, with a shutter.</returns>
        bool CanSetOverloadDelay(float value);

        /// <summary>Sets the delay.</summary>
        /// <param name="value">The delay in seconds.</param>
        /// <exception cref="DetectorControlException">The detector refused.</exception>
        void SetOverloadDelay(float value);

        /// <summary>Tells whether a threshold can be set.</summary>
        /// <param name="value">The threshold in counts per second.</param>
        /// <returns>true if positive, with a shutter.</returns>
        bool CanSetOverloadThreshold(float value);

        /// <summary>Sets the threshold.</summary>
        /// <param name="value">The threshold in counts per second.</param>
        /// <exception cref="DetectorControlException">The detector refused.</exception>
        void SetOverloadThreshold(float value);
    }
}
