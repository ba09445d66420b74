// Stand-in for the product licence, which can't be had here: no licence is installed, so no
// module is ever enabled and no key or setting turns one on.
namespace NORVOLOR.Licensing.Core
{
    /// <summary>
    /// Access to the licence installed on this machine.
    /// </summary>
    public static class Licensing
    {
        /// <summary>
        /// The licence in force: here always the unlicensed one.
        /// </summary>
        public static License CurrentLicense { get; } = new License();
    }

    /// <summary>
    /// A product licence.
    /// </summary>
    public class License
    {
        /// <summary>
        /// The licensed product; empty, as no product is licensed.
        /// </summary>
        public string Product => string.Empty;

        /// <summary>
        /// Whether the licence enables a module: never, in this stand-in.
        /// </summary>
        /// <param name="module">The module asked for.</param>
        /// <returns>Always false.</returns>
        public bool IsModuleEnabled(NORVOLOR.AztecLicense.AztecModules module)
        {
            return false;
        }
    }
}

namespace NORVOLOR.AztecLicense
{
    /// <summary>
    /// The licensable modules.
    /// </summary>
    public enum AztecModules
    {
        /// <summary>Feature-use reporting.</summary>
        FeatureReporting,

        /// <summary>The Extender high-speed (XSync) mapping module.</summary>
        ExtenderHighSpeedMapping,
    }
}
