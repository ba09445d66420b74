/*
 * Declares the items shown in an image key list. A base item has a key mode, a template name and a
 * similarity test; one extension holds an image layer, and a coloured text item can carry a phase,
 * combine with another item and compare with its own kind. Also names the key modes and four
 * reference angles for a map coordinate system.
 */
using System.Windows.Media;

using NORVOLOR.Mustang.Data.Ebsd.Crystallography;

namespace NORVOLOR.Mustang.Controls.ImageKey
{
    public interface IImageListItemWithImageLayer : IImageListItemBase
    {
        NORVOLOR.Mustang.Data.Image.ImageLayer ImageLayer { get; set; }
    }

    public enum MapReferenceCoordinateSystemAngle
    {
        Angle0,
        Angle180,
        AngleNegative90,
        AnglePositive90
    }

    public interface IImageListItemBase
    {
        ImageKeyMode ImageKeyMode { get; set; }

        string ImageKeyDataTemplateName { get; set; }

        bool Similar(IImageListItemBase other);
    }

    public enum ImageKeyMode
    {
        Default,
        VisibilityToggling
    }

    public interface IImageListItem : IImageListItemBase
    {
        Color Color { get; set; }
        string Text { get; set; }
        string ToolTip { get; set; }
        IPhase IPFPhase { get; set; }
        bool DisplayLegacyIPF { get; set; }

        IImageListItem Combine(IImageListItem other);

        bool Similar(IImageListItem other);
    }
}
