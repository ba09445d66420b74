using System.Resources;

namespace NORVOLOR.Mustang.Notification.Interfaces.Tests
{
    /// <summary>
    /// The shape of a generated resource class, as DisplayString expects it.
    /// </summary>
    internal static class TestStrings
    {
        internal static ResourceManager ResourceManager { get; } =
            new ResourceManager("NORVOLOR.Mustang.Notification.Interfaces.Tests.TestStrings", typeof(TestStrings).Assembly);

        internal static string Detector => ResourceManager.GetString(nameof(Detector));

        internal static string DetectorState => ResourceManager.GetString(nameof(DetectorState));
    }
}
