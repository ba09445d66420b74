using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NORVOLOR.Mustang.Controls.Utilities;
using NORVOLOR.Mustang.DataManagement.Entity;
using NORVOLOR.Mustang.Project.Core.Entity.Data.Image;

namespace NORVOLOR.Mustang.Controls.ImageKey
{
    /// <summary>
    /// A key of an image layer: a swatch of the layer's colour with its text, a hover viewer shown
    /// as its tooltip, and an expanded legend window that the key may open.
    /// </summary>
    public class BaseImageKey : UserControl
    {
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(
            nameof(Color), typeof(Color), typeof(BaseImageKey), new PropertyMetadata(Colors.Transparent, OnColorChanged));

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            nameof(Text), typeof(string), typeof(BaseImageKey));

        public static readonly DependencyProperty TextBrushProperty = DependencyProperty.Register(
            nameof(TextBrush), typeof(Brush), typeof(BaseImageKey), new PropertyMetadata(Brushes.Black));

        public static readonly DependencyProperty HoverViewerProperty = DependencyProperty.Register(
            nameof(HoverViewer), typeof(object), typeof(BaseImageKey));

        public static readonly DependencyProperty ImageKeyModeProperty = DependencyProperty.Register(
            nameof(ImageKeyMode), typeof(ImageKeyMode), typeof(BaseImageKey));

        public static readonly DependencyProperty ExpandedLegendContextMenuVisibilityProperty = DependencyProperty.Register(
            nameof(ExpandedLegendContextMenuVisibility), typeof(Visibility), typeof(BaseImageKey), new PropertyMetadata(Visibility.Collapsed));

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>The brush of the text, chosen to stand out on the key's colour.</summary>
        public Brush TextBrush
        {
            get { return (Brush)GetValue(TextBrushProperty); }
            set { SetValue(TextBrushProperty, value); }
        }

        /// <summary>What the key shows when the mouse is over it.</summary>
        public object HoverViewer
        {
            get { return GetValue(HoverViewerProperty); }
            set { SetValue(HoverViewerProperty, value); }
        }

        /// <summary>Whether a click on the key toggles its layer's visibility.</summary>
        public ImageKeyMode ImageKeyMode
        {
            get { return (ImageKeyMode)GetValue(ImageKeyModeProperty); }
            set { SetValue(ImageKeyModeProperty, value); }
        }

        /// <summary>Whether the context menu offers the expanded legend.</summary>
        public Visibility ExpandedLegendContextMenuVisibility
        {
            get { return (Visibility)GetValue(ExpandedLegendContextMenuVisibilityProperty); }
            set { SetValue(ExpandedLegendContextMenuVisibilityProperty, value); }
        }

        /// <summary>The open expanded legend, or null.</summary>
        public ExpandedLegendWindow ExpandedLegendWindow { get; set; }

        /// <summary>Called when the key's colour changes.</summary>
        protected virtual void OnColorChanged()
        {
        }

        /// <summary>An expanded legend showing the map's reference axes turned by omega.</summary>
        protected ExpandedLegendWindow CreateExpandedLegendMapReferenceCoordinateWindow(MapReferenceCoordinateSystemAngle omega)
        {
            return CreateExpandedLegendWindow(new MapReferenceCoordinateSystemHoverViewer { Omega = omega, HoverViewTitle = Text });
        }

        /// <summary>An expanded legend window showing the viewer, its title the key's text.</summary>
        protected ExpandedLegendWindow CreateExpandedLegendWindow(IHoverViewer view)
        {
            return new ExpandedLegendWindow { View = view, Title = Text, Owner = Window.GetWindow(this) };
        }

        /// <summary>
        /// The hover viewer the legend information asks for, showing its hover data; null for none
        /// or a kind not known.
        /// </summary>
        protected FrameworkElement CreateHoverViewerControl(IImageCorrectionLegendInformation legendInformation, object storageManager)
        {
            object hoverData = legendInformation.HoverData;
            switch (legendInformation.CustomHoverViewer)
            {
                case CustomHoverViewerType.Histogram:
                    var histogram = new HistogramHoverViewer();
                    histogram.Initialize(hoverData);
                    return histogram;
                case CustomHoverViewerType.GrainBoundaries:
                    var grainBoundaries = new GrainBoundariesHoverViewer();
                    grainBoundaries.Initialize(hoverData);
                    return grainBoundaries;
                case CustomHoverViewerType.SpecialBoundaries:
                    var specialBoundaries = new SpecialBoundariesHoverViewer();
                    specialBoundaries.Initialize(hoverData);
                    return specialBoundaries;
                case CustomHoverViewerType.PhaseStatistics:
                    var phaseStatistics = new PhaseStatisticsHoverViewer();
                    phaseStatistics.Initialize(hoverData);
                    return phaseStatistics;
                case CustomHoverViewerType.PhaseDiscriminationStatistics:
                    var phaseDiscrimination = new PhaseDiscriminationStatisticsHoverViewer();
                    phaseDiscrimination.Initialize(hoverData, true);
                    return phaseDiscrimination;
                case CustomHoverViewerType.EdsLayers:
                    var edsLayers = new EdsLayersHoverViewer();
                    edsLayers.Initialize(hoverData);
                    return edsLayers;
                default:
                    return null;
            }
        }

        /// <summary>An expanded legend showing the legend's hover viewer; null when it has none that can be shown there.</summary>
        protected ExpandedLegendWindow CreateExpandedLegendWindow(IImageCorrectionLegendInformation legendInformation, object storageManager)
        {
            return CreateHoverViewerControl(legendInformation, storageManager) is IHoverViewer view ? CreateExpandedLegendWindow(view) : null;
        }

        /// <summary>The name without the characters a file name may not hold.</summary>
        protected static string RemoveInvalidFileNameCharacters(string name)
        {
            var invalid = Path.GetInvalidFileNameChars();
            return new string(name.Where(c => !invalid.Contains(c)).ToArray());
        }

        /// <summary>The filter the user chose: the dialog's index counts from 1; any other index gives the first filter.</summary>
        protected static FileDialogFilter GetSelectedFilter(IList<FileDialogFilter> filters, int selectedFileTypeIndex)
        {
            return selectedFileTypeIndex >= 1 && selectedFileTypeIndex <= filters.Count ? filters[selectedFileTypeIndex - 1] : filters.FirstOrDefault();
        }

        /// <summary>The image format of a filter, by its first extension; PNG when it names no other.</summary>
        protected static ImageFileFormat ConvertSelectedFilterToExportFormat(FileDialogFilter filter)
        {
            switch (filter?.FileExtensions.Split(';')[0])
            {
                case "bmp":
                    return ImageFileFormat.Bmp;
                case "gif":
                    return ImageFileFormat.Gif;
                case "jpg":
                    return ImageFileFormat.Jpeg;
                case "tif":
                    return ImageFileFormat.Tiff;
                default:
                    return ImageFileFormat.Png;
            }
        }

        /// <summary>A tab for a .tsv filter, else a comma.</summary>
        protected static string GetDelimterFromSelectedFilter(FileDialogFilter filter)
        {
            return filter?.FileExtensions == "tsv" ? "\t" : ",";
        }

        /// <summary>
        /// The project that keeps the data. Projects belong to the application that hosts the key,
        /// which is not part of this library, so there is none here.
        /// </summary>
        protected static object GetProject(IDataEntity dataEntity)
        {
            return null;
        }

        /// <summary>The reports folder of the data's project; empty, as there is no project here.</summary>
        protected static string GetProjectsReportFolder(IDataEntity dataEntity)
        {
            return string.Empty;
        }

        private static void OnColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BaseImageKey)d).OnColorChanged();
        }
    }
}
