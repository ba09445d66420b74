/*
 * Declares a viewer that reports whether it supports export and exposes its export view.
 */
using NORVOLOR.Mustang.Controls.ExportImage;


namespace NORVOLOR.Mustang.Controls.ImageKey
{
    public interface IHoverViewer
    {
        bool SupportsExport
        {
            get;
        }

        ExportImageView ExportImageView
        {
            get;
        }
    }
}
