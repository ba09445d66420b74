using System.Configuration;

namespace NORVOLOR.Mustang.Common.Settings
{
    /// <summary>
    /// The settings provider of the product's settings classes: it keeps each setting in the
    /// user's or the application's configuration file, through the framework's file provider.
    /// </summary>
    public class ProviderRouter : LocalFileSettingsProvider
    {
    }
}
