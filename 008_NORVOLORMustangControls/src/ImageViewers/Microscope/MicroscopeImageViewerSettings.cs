/*
 * Holds the user-scoped style for new annotations, which ApplicationSettingsBase stores per user.
 * Default is the one shared instance. Each property reads and writes the settings indexer under
 * its own name and casts the stored value to its type. When the user has saved nothing, the value
 * comes from the DefaultSettingValue string.
 */
using System.Configuration;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope
{
    /// <summary>
    /// The user's style for new annotations on microscope images (and spectra), kept between
    /// sessions.
    /// </summary>
    public sealed class MicroscopeImageViewerSettings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the shared instance so that it can be used from more than one thread.
        /// </summary>
        public static MicroscopeImageViewerSettings Default { get; } = (MicroscopeImageViewerSettings)Synchronized(new MicroscopeImageViewerSettings());

        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public double LineWidth
        {
            get { return (double)this[nameof(LineWidth)]; }
            set { this[nameof(LineWidth)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("#FFFFFF00")]
        public Color LineColor
        {
            get { return (Color)this[nameof(LineColor)]; }
            set { this[nameof(LineColor)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("#FFFFFF00")]
        public Color FontColor
        {
            get { return (Color)this[nameof(FontColor)]; }
            set { this[nameof(FontColor)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("12")]
        public double FontSize
        {
            get { return (double)this[nameof(FontSize)]; }
            set { this[nameof(FontSize)] = value; }
        }

        /// <summary>
        /// The default has an alpha of zero, so a new shape's fill is transparent until the user
        /// picks a colour.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("#00000000")]
        public Color FillColor
        {
            get { return (Color)this[nameof(FillColor)]; }
            set { this[nameof(FillColor)] = value; }
        }
    }
}
