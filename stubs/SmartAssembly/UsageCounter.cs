// Stand-in for the SmartAssembly usage-reporting service, which can't be had here: each report
// is appended, one line a report, to UsageReports.txt in this user's local application data
// folder; nothing is sent over the network.
using System;
using System.IO;

namespace SmartAssembly.ReportUsage
{
    /// <summary>
    /// Counts the use of features.
    /// </summary>
    public static class UsageCounter
    {
        private static readonly object Sync = new object();

        /// <summary>
        /// Records one use of a feature.
        /// </summary>
        /// <param name="featureName">The feature used.</param>
        public static void ReportUsage(string featureName)
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SmartAssembly");
            lock (Sync)
            {
                Directory.CreateDirectory(folder);
                File.AppendAllText(Path.Combine(folder, "UsageReports.txt"), featureName + Environment.NewLine);
            }
        }
    }
}
