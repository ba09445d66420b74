using System.Configuration;

namespace NORVOLOR.Mustang.Controls.Remote
{
    /// <summary>
    /// Settings of the remote control server, read from the application's configuration file
    /// (section applicationSettings/NORVOLOR.Mustang.Controls.Remote.RemoteWpfControlSettings).
    /// </summary>
    public sealed class RemoteWpfControlSettings : ApplicationSettingsBase
    {
        /// <summary>Gets the settings.</summary>
        public static RemoteWpfControlSettings Default { get; } = (RemoteWpfControlSettings)Synchronized(new RemoteWpfControlSettings());

        /// <summary>Gets the TCP port on localhost that the remote control service listens at.</summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("8740")]
        public int Port => (int)this[nameof(Port)];
    }
}
