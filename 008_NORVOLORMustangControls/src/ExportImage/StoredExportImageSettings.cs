using System.Configuration;

namespace NORVOLOR.Mustang.Controls.ExportImage
{
    /// <summary>
    /// Export settings kept per user by the settings provider, under the name of the derived
    /// class, so each exporter keeps its own.
    /// </summary>
    public abstract class StoredExportImageSettings : ExportImageSettings
    {
        /// <inheritdoc />
        [UserScopedSetting]
        [DefaultSettingValue("false")]
        public override bool ApplySettings { get => (bool)this[nameof(ApplySettings)]; set => this[nameof(ApplySettings)] = value; }

        /// <inheritdoc />
        [UserScopedSetting]
        [DefaultSettingValue("png")]
        public override ExportFormat ExportFormat { get => (ExportFormat)this[nameof(ExportFormat)]; set => this[nameof(ExportFormat)] = value; }

        /// <inheritdoc />
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public override double Height { get => (double)this[nameof(Height)]; set => this[nameof(Height)] = value; }

        /// <inheritdoc />
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public override double Width { get => (double)this[nameof(Width)]; set => this[nameof(Width)] = value; }

        /// <inheritdoc />
        [UserScopedSetting]
        [DefaultSettingValue("Pixels")]
        public override string SizeUnits { get => (string)this[nameof(SizeUnits)]; set => this[nameof(SizeUnits)] = value; }

        /// <inheritdoc />
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public override bool FavourWidth { get => (bool)this[nameof(FavourWidth)]; set => this[nameof(FavourWidth)] = value; }

        /// <inheritdoc />
        [UserScopedSetting]
        [DefaultSettingValue("96")]
        public override int ExportDpi { get => (int)this[nameof(ExportDpi)]; set => this[nameof(ExportDpi)] = value; }

        /// <inheritdoc />
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public override bool KeepAspectRatio { get => (bool)this[nameof(KeepAspectRatio)]; set => this[nameof(KeepAspectRatio)] = value; }

        /// <inheritdoc />
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public override bool UseOriginalResolution { get => (bool)this[nameof(UseOriginalResolution)]; set => this[nameof(UseOriginalResolution)] = value; }
    }
}
