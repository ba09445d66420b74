/*
 * Contract for a visual that can be exported, sized, prepared for printing and unloaded.
 */
using System.Windows;

namespace NORVOLOR.Mustang.Controls.ExportImage
{
  public interface ISupportExportVisual
  {
    FrameworkElement Visual { get; }

    void PrepareForPrinting();

    void SaveAspectRatio();

    void SetSize(double width, double height, bool preserveContentAspect);

    void UnloadVisual();
  }
}
