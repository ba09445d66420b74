/*
 * Forwards named feature-usage events to the usage counter and keeps a user-scoped, nullable
 * opt-in setting for that reporting, stored through a routed settings provider. A license with the
 * feature-reporting module enabled forces the setting to read true, except for one product name.
 */
using System;
using System.Configuration;
using NORVOLOR.AztecLicense;
using NORVOLOR.Licensing.Core;
using NORVOLOR.Mustang.Common.Settings;
using SmartAssembly.ReportUsage;

namespace NORVOLOR.FeatureReporting
{
    public static class FeatureReportingManager
    {

        public static void ReportFeature(string featureName)
        {
            UsageCounter.ReportUsage(featureName);
        }


    }

    [SettingsProvider(typeof(ProviderRouter))]
    public class FeatureReportSettings : ApplicationSettingsBase
    {
        /// <summary>
        /// Wrapped by Synchronized so all callers of Default share one thread-safe instance.
        /// </summary>
        private static readonly FeatureReportSettings defaultInstance = (FeatureReportSettings)Synchronized(new FeatureReportSettings());

        public FeatureReportSettings() : base(string.Empty)
        {
        }

        public static FeatureReportSettings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public Nullable<bool> ReportFeatures
        {
            get
            {
                // The override only affects reads, so a value set here is still saved and is
                // returned again once the license check fails.
                if (Licensing.Core.Licensing.CurrentLicense.Product != "AztecOne" && Licensing.Core.Licensing.CurrentLicense.IsModuleEnabled(AztecModules.FeatureReporting))
                {
                    return true;
                }

                return ((Nullable<bool>)(this["ReportFeatures"]));
            }
            set
            {
                this["ReportFeatures"] = value;
            }
        }
    }

    public enum ReportFeaturesChoice
    {
        None,
        Yes,
        No
    }
}
