/*
 * Property page for linescan image export that has no settings: it loads its XAML, binds to
 * itself, and its get and apply methods change nothing.
 */
using System.Windows.Controls;
using Microsoft.Research.DynamicDataDisplay;
using NORVOLOR.Mustang.Controls.ExportImage;

namespace NORVOLOR.Mustang.Controls.Linescan;

public partial class LinescanExportProperties : UserControl, IExportImagePropertyPage
{
    public LinescanExportProperties(LinescanViewerBase viewer)
    {
        InitializeComponent();
        base.DataContext = this;
    }

    public void GetSettings(ExportImageSettings exportSettings)
    {
    }

    public void ApplySettings(ExportImageSettings exportSettings)
    {
    }
}
