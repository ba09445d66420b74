/*
 * Builds a detached copy of a linescan viewer for image export. The copy takes every writable
 * dependency property value except data context, interaction tool and margin. It gets its own copy
 * of the tool when the tool is cloneable, has zero margin and is marked non-interactive. Then it
 * is sized to the original's rendered size and laid out. No export view is made when the original
 * has no linescan, and the default file name is the linescan's label, or empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using NORVOLOR.Mustang.Controls.ExportImage;
using NORVOLOR.Mustang.Controls.Utilities;

namespace NORVOLOR.Mustang.Controls.Linescan;

public class LinescanImageExport : ImageExportBase<LinescanViewer>
{
    /// <summary>
    /// The three excluded properties are handled separately in CloneViewer; ToList evaluates the
    /// list once, when the type is initialised.
    /// </summary>
    private static readonly IEnumerable<DependencyProperty> PropertiesToCopy = ImageExportBase<LinescanViewer>.WriteableDependencyProperties().Except(new DependencyProperty[3]
    {
            FrameworkElement.DataContextProperty,
            LineViewerBase.InteractionToolProperty,
            FrameworkElement.MarginProperty
    }).ToList();

    private readonly string defaultFileName;

    protected override string DefaultFilename => defaultFileName;

    protected override ExportImageSettings ExportSettings => LinescanExportSettings.Default;

    protected override ExportType ExportType => ExportType.Linescan;

    public LinescanImageExport(LinescanViewer original)
        : base(original)
    {
        // Null-conditional chain: a missing viewer, linescan or label gives an empty name instead
        // of throwing.
        defaultFileName = original?.Linescan?.Label ?? string.Empty;
    }

    public override ExportImageView ConstructExportImageView()
    {
        if (base.Original.Linescan == null)
        {
            return null;
        }

        return base.ConstructExportImageView();
    }

    protected override IExportImagePropertyPage ConstructPropertyPage()
    {
        return new LinescanExportProperties(base.Output);
    }

    protected override LinescanViewer CloneViewer(LinescanViewer original)
    {
        LinescanViewer linescanViewer = new LinescanViewer();
        // Property copying, tool cloning and style changes happen between BeginInit and EndInit,
        // so they are applied as one initialisation batch.
        linescanViewer.BeginInit();
        ImageExportBase<LinescanViewer>.CopyPropertyValues(original, linescanViewer, PropertiesToCopy);
        CloneInteractionTool(original, linescanViewer);
        linescanViewer.Margin = new System.Windows.Thickness(0.0);
        StyleOptions.SetIsViewInteractive(linescanViewer, value: false);
        linescanViewer.EndInit();
        // Uses the original's rendered size, so a viewer that has not been laid out yields a
        // zero-sized copy.
        double actualWidth = original.ActualWidth;
        double actualHeight = original.ActualHeight;
        linescanViewer.Width = actualWidth;
        linescanViewer.Height = actualHeight;
        linescanViewer.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
        linescanViewer.Arrange(new System.Windows.Rect(0.0, 0.0, actualWidth, actualHeight));
        linescanViewer.UpdateLayout();
        // Layout runs once before PerformLoad and again after it, so the clone's layout is up to
        // date after loading.
        linescanViewer.PerformLoad();
        linescanViewer.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
        linescanViewer.Arrange(new System.Windows.Rect(0.0, 0.0, actualWidth, actualHeight));
        linescanViewer.UpdateLayout();
        return linescanViewer;
    }

    private static void CloneInteractionTool(LinescanViewer original, LinescanViewer clone)
    {
        object value = original.GetValue(LineViewerBase.InteractionToolProperty);
        // A tool that is not ICloneable is not shared; the clone keeps its default tool.
        if (value != null && value is ICloneable cloneable)
        {
            clone.SetValue(LineViewerBase.InteractionToolProperty, cloneable.Clone());
        }
    }
}
