namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// Button State values
    /// </summary>
    public enum BUTTON_STATE
    {
        /// <summary>
        /// Idle
        /// </summary>
        Idle,

        /// <summary>
        /// Excluded mode;  Button toggles to LIVE_INC;  Light will be shown only if real events come in hunt mode
        /// </summary>
        Excluded,

        /// <summary>
        /// Always excluded mode;  Button toggles to LIVE_INC;  Light won't be shown even if real events come in hunt mode
        /// </summary>
        AlwaysExcluded,

        /// <summary>
        /// Included mode;  Button toggles to LIVE_EXC;  Light will be shown only if real or artificial events come in hunt mode.
        /// </summary>
        Included,

        /// <summary>
        /// Included mode for correction paths confguration screen
        /// </summary>
        IncludedWDS,

        /// <summary>
        /// Included mode for correction paths confguration screen
        /// </summary>
        IncludedEDWDS,

        /// <summary>
        /// Always included mode;  Button toggles to LIVE_EXC;  Light will be shown event if fake events come in hunt mode.
        /// </summary>
        AlwaysIncluded,

        /// <summary>
        /// LiveAutoId mode;  This mode iterates through different modes based on supported elements under LIVE_AUTO_ID mode.
        /// </summary>
        LiveAutoId,

        /// <summary>
        /// Button is Pressed
        /// </summary>
        None
    };
}
