using Microsoft.Win32;

namespace NORVOLOR.Mustang.Data.Ed.Spectrum
{
    /// <summary>
    /// Settings kept in the local machine's registry under the product's software key.
    /// </summary>
    public static class RegistryEntry
    {
        /// <summary>
        /// The value of a setting under SOFTWARE\{subKey} of the local machine as text, or null
        /// when the key, the value or the registry (as on a machine without one) is missing.
        /// </summary>
        public static string GetValue(string subKey, string name, RegistryView view)
        {
            try
            {
                using (var root = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
                using (var key = root.OpenSubKey(@"SOFTWARE\" + subKey))
                {
                    return key?.GetValue(name)?.ToString();
                }
            }
            catch (System.Exception)
            {
                return null;
            }
        }
    }
}
