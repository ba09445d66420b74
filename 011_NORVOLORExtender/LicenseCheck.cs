using NORVOLOR.AztecLicense;

namespace NORVOLOR.Extender
{
    /// <summary>
    /// Checks that the licence enables the Extender modules a caller needs.
    /// </summary>
    public static class LicenseCheck
    {
        /// <summary>
        /// Throws unless the licence enables the high-speed (XSync) mapping module.
        /// </summary>
        /// <exception cref="LicenseCheckException">The module is not licensed.</exception>
        public static void AssertExtenderHighSpeedMappingModuleEnable()
        {
            if (!Licensing.Core.Licensing.CurrentLicense.IsModuleEnabled(AztecModules.ExtenderHighSpeedMapping))
            {
                throw new LicenseCheckException("The Extender high-speed mapping module is not licensed.");
            }
        }
    }
}
