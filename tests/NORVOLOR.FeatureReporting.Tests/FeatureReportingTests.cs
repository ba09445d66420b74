/*
 * These tests check that ReportFeature appends the feature's name as a line of a usage report file
 * under the local application data folder. They also check that each of the three values of the
 * nullable ReportFeatures choice survives Save and is read back by a new settings instance.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace NORVOLOR.FeatureReporting.Tests
{
    public class FeatureReportingTests
    {
        [Fact]
        public void AReportedFeatureReachesTheUsageCounter()
        {
            // A new Guid in the name means that a line left by an earlier run cannot satisfy the
            // assert.
            var feature = "Feature " + Guid.NewGuid();

            FeatureReportingManager.ReportFeature(feature);

            var reports = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SmartAssembly", "UsageReports.txt");
            Assert.Contains(feature, File.ReadAllLines(reports));
        }

        [Fact]
        public void TheChoiceIsStoredAndReadBackUnsetYesAndNo()
        {
            var settings = FeatureReportSettings.Default;
            // Each of true, null and false is saved and then read back by a separate instance.
            foreach (var choice in new bool?[] { true, null, false })
            {
                settings.ReportFeatures = choice;
                settings.Save();
                var fresh = new FeatureReportSettings();

                // Without the licence's FeatureReporting module, a stored opt-out stands.
                Assert.Equal(choice, fresh.ReportFeatures);
            }
        }
    }
}
