/*
 * Declares per-user persisted options for image export on top of ApplicationSettingsBase. Every
 * property is abstract, so a concrete subclass implements them, while the attributes give the
 * defaults: PNG format, a 0 by 0 size in pixels, width favoured, 96 DPI, and the aspect-ratio and
 * original-resolution options off.
 */
using System.Configuration;

namespace NORVOLOR.Mustang.Controls.ExportImage
{
    public abstract class ExportImageSettings : ApplicationSettingsBase
    {
        [UserScopedSetting]
        [DefaultSettingValue("false")]
        public abstract bool ApplySettings { set; get; }

        [UserScopedSetting]
        [DefaultSettingValue("png")]
        public abstract ExportFormat ExportFormat { get; set; }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public abstract double Height { get; set; }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public abstract double Width { get; set; }

        [UserScopedSetting]
        [DefaultSettingValue("Pixels")]
        public abstract string SizeUnits { get; set; }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public abstract bool FavourWidth { get; set; }

        [UserScopedSetting]
        [DefaultSettingValue("96")]
        public abstract int ExportDpi { get; set; }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public abstract bool KeepAspectRatio { get; set; }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public abstract bool UseOriginalResolution { get; set; }
    }
}
