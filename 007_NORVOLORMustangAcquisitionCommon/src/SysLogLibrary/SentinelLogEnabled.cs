/*
 * Exposes a process-wide flag read from the SentinelLogEnabled app setting and keeps it current by
 * watching the application's configuration file. The static field initializer calls
 * initialiseLogEnabled on first use of the class. That call starts a FileSystemWatcher on the file
 * and parses the setting. Later Changed events re-parse the setting into logEnabled, while a
 * rename or delete only logs an error. AppSettingControl reads and writes single app settings
 * through ConfigurationManager.
 */
using System;
using System.Globalization;
using System.IO;
using System.Configuration;
using System.Reflection;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary
{
    public static class SentinelLogEnabled
    {
        private static readonly log4net.ILog logConsole = log4net.LogManager.GetLogger("Console");

        /// <summary>
        /// This runs in the type initializer, so a failure here surfaces as a
        /// TypeInitializationException on first access to the class.
        /// </summary>
        private static bool logEnabled = initialiseLogEnabled();

        private static FileSystemWatcher fileWatcher;

        public static bool initialiseLogEnabled()
        {
            string appConfigPath = Path.GetDirectoryName(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
            string appConfigFileName = Path.GetFileName(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);

            fileWatcher =
                new FileSystemWatcher(appConfigPath, appConfigFileName);
            fileWatcher.Renamed +=
                new RenamedEventHandler(ConfigFileUnusable);
            fileWatcher.Deleted +=
                new FileSystemEventHandler(ConfigFileUnusable);
            fileWatcher.Changed +=
                new FileSystemEventHandler(ConfigFileChanged);
            fileWatcher.EnableRaisingEvents = true;

            // The setting must read "true" or "false", in any letter case; otherwise bool.Parse
            // throws.
            return bool.Parse(AppSettingControl.ReadSetting("SentinelLogEnabled"));
        }

        public static bool LogEnabled
        {
            get
            {
                return logEnabled;
            }
        }

        /// <summary>
        /// logEnabled keeps its last value here.
        /// </summary>
        private static void ConfigFileUnusable(object sender, FileSystemEventArgs e)
        {
            logConsole.ErrorFormat(CultureInfo.CurrentCulture, "Configuration File unexpected change (delete / renamed?): {0}", e.Name);
        }

        private static void ConfigFileChanged(object sender, FileSystemEventArgs e)
        {
            logConsole.DebugFormat(CultureInfo.CurrentCulture, "Configuration File ({0}) changed, before reloading: {1}", e.Name, logEnabled);
            // This reopens the configuration from disk rather than using the cached
            // ConfigurationManager.AppSettings, so the edited value is seen.
            System.Configuration.Configuration x = ConfigurationManager.OpenExeConfiguration
                                          (Assembly.GetEntryAssembly().Location);

           logEnabled= bool.Parse(x.AppSettings.Settings["SentinelLogEnabled"].Value);
           logConsole.DebugFormat(CultureInfo.CurrentCulture, "Configuration File ({0}) changed, after reloading: {1}", e.Name, logEnabled);


        }
    }

    public static class AppSettingControl
    {
        public static string ReadSetting(string key)
        {
            // don't rethrow
            try
            {
                string result =
                    ConfigurationManager.OpenExeConfiguration
                    (ConfigurationUserLevel.None).AppSettings.Settings[key].Value;
                return result;
            }
            catch (ConfigurationErrorsException)
            {
                // Only configuration parse errors map to null, and initialiseLogEnabled passes
                // that null straight to bool.Parse.
                return null;
            }
        }

        public static void UpdateSetting(string key, string value)
        {
            System.Configuration.Configuration cfg = ConfigurationManager.OpenExeConfiguration
                                          (ConfigurationUserLevel.None);
            cfg.AppSettings.Settings[key].Value = value;
            cfg.Save();
            // RefreshSection drops the cached appSettings, so later
            // ConfigurationManager.AppSettings reads see the saved value.
            ConfigurationManager.RefreshSection("appSettings");
        }
    }
}
