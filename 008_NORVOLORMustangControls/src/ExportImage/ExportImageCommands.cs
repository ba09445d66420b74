/*
 * Defines routed commands for the image-export actions (settings, copy, print, email and save).
 * Each command is registered under its own name with this class as owner, so views can bind
 * buttons and handlers to them.
 */
using System.Windows.Input;

namespace NORVOLOR.Mustang.Controls.ExportImage
{
    public static class ExportImageCommands
    {
        public static readonly RoutedCommand ExportImageSettingsCommand = new("ExportImageSettings", typeof(ExportImageCommands));

        public static readonly RoutedCommand ExportImageCopyCommand = new("ExportImageCopy", typeof(ExportImageCommands));

        public static readonly RoutedCommand ExportImagePrintCommand = new("ExportImagePrint", typeof(ExportImageCommands));

        public static readonly RoutedCommand ExportImageEmailCommand = new("ExportImageEmail", typeof(ExportImageCommands));

        public static readonly RoutedCommand ExportImageSaveCommand = new("ExportImageSave", typeof(ExportImageCommands));
    }
}
