using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using NORVOLOR.Mustang.Common;
using NORVOLOR.Mustang.Controls.Properties;
using NORVOLOR.Mustang.Controls.Utilities;
using NORVOLOR.Mustang.Data.Image;
using NORVOLOR.Mustang.DataManagement.Entity;
using NORVOLOR.Mustang.Notification.Interfaces;
using NORVOLOR.Mustang.Project.Core.Entity.Data.Image;
using NORVOLOR.Mustang.Utilities;

namespace NORVOLOR.Mustang.Controls.ImageKey
{
    /// <summary>
    /// This is an image key control that represents the given image as a color key and text key.
    /// </summary>
    public partial class CustomizableImageKey
    {
        /// <summary>
        /// The image layer to represent in the image key.
        /// </summary>
        public static readonly DependencyProperty ImageLayerProperty = DependencyProperty.Register(nameof(ImageLayer), typeof(ImageLayer), typeof(CustomizableImageKey), new UIPropertyMetadata(OnImageLayerChanged));

        /// <summary>
        /// Gets or sets the image layer to represent in the image key.
        /// </summary>
        public ImageLayer ImageLayer
        {
            get { return (ImageLayer)GetValue(ImageLayerProperty); }
            set { SetValue(ImageLayerProperty, value); }
        }

        /// <summary>
        /// An override for when the displayed text should not be the value from the image layer.  If null, the default text is shown.
        /// </summary>
        public static readonly DependencyProperty TextOverrideProperty = DependencyProperty.Register(nameof(TextOverride), typeof(string), typeof(CustomizableImageKey), new UIPropertyMetadata(OnTextOverrideChanged));

        /// <summary>
        /// Gets or sets an override for when the displayed text should not be the value from the image layer.  If null, the default text is shown.
        /// </summary>
        public string TextOverride
        {
            get { return (string)GetValue(TextOverrideProperty); }
            set { SetValue(TextOverrideProperty, value); }
        }

        /// <summary>
        /// Sender and message ids identify this control's export failure notifications; each
        /// failure path passes the sender id with the id for its operation.
        /// </summary>
        private const int NotificationSenderId = 114;
        /// <summary>
        /// Both the image-file and the CSV/TSV save paths report with their own id, so a consumer
        /// can tell which export failed.
        /// </summary>
        private const int SaveToCsvTsvFileFailedId = 1;
        private const int SaveToImageFileFailedId = 2;
        private const int CopyToClipboardFailedId = 3;

        #region Constructors

        /// <summary>
        /// Constructs an instance of CustomizableImageKey with default values.
        /// </summary>
        public CustomizableImageKey()
        {
            InitializeComponent();
            Unloaded += CustomizableImageKey_Unloaded;
        }

        #endregion

        #region Overriden BaseImageKey Methods

        /// <summary>
        /// This method is called whenever the color changes.
        /// This may need to be overriden if the image key uses a color to do more than just display a color.
        /// </summary>
        protected override void OnColorChanged()
        {
            // The text colour is whichever of white or black contrasts more with the key colour,
            // so the short name stays readable on any layer colour.
            double ratioToWhite = ColorKeyItem.ContrastRatio(Color.R, Color.G, Color.B, 255, 255, 255);
            double ratioToBlack = ColorKeyItem.ContrastRatio(Color.R, Color.G, Color.B, 0, 0, 0);

            // On a tie the text is black, because the comparison is strictly greater than.
            if (ratioToWhite > ratioToBlack)
            {
                TextBrush = Brushes.White;
            }
            else
            {
                TextBrush = Brushes.Black;
            }
        }
        #endregion

        #region Handle dependency property changed

        /// <summary>
        /// This method is called by the framework when the <see cref="ImageLayer"/> dependency property is modified and acts as a wrapper to call <see cref="OnImageLayerChanged()"/>.
        /// </summary>
        /// <param name="obj">The dependency object where the value of the property was changed.</param>
        /// <param name="e">Contains information about the property that was changed.</param>
        [SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly", Justification = "Exception for obj is not appropriate")]
        private static void OnImageLayerChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is CustomizableImageKey key)
            {
                key.OnImageLayerChanged();
            }
        }

        /// <summary>
        /// Called when the image layer property is changed.
        /// </summary>
        [SuppressMessage("CSharp.Analyzers.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Low amount of branching statements. Esimate is wrong")]
        private void OnImageLayerChanged()
        {
            // GenerateTooltipText moved to closure function to avoid using multiple variables for temp names.
            string GetTooltipText(IImageCorrectionLegendInformation legendInformation)
            {
                string tooltipText = ImageKeyMode == ImageKeyMode.VisibilityToggling ? Properties.Resources.ImageKeyTooltipTextForVisibilityTogglingMode : Properties.Resources.ImageKeyTooltipDefaultText;
                return string.Format(CultureInfo.CurrentCulture, tooltipText, legendInformation.LongName);
            }

            // A null layer leaves Text, Color and HoverViewer at their previous values; nothing is
            // cleared here.
            if (ImageLayer != null)
            {
                // The expand menu item is hidden first and shown again only when a custom hover
                // viewer is built, so a layer without one never offers an expanded legend.
                ExpandedLegendContextMenuVisibility = Visibility.Collapsed;

                // A correction that does not provide legend information leaves text, colour and
                // tooltip as they were, with the expand item still hidden.
                if (ImageLayer.ImageCorrection is IImageCorrectionLegendInformation legendInformation)
                {
                    // If we don't have an override for the text, display default short name text
                    Text = GetText(legendInformation);
                    // Colour is bound one way to LegendColor rather than copied, so later legend
                    // colour changes reach the key and re-run OnColorChanged.
                    Bind(ColorProperty, legendInformation, nameof(legendInformation.LegendColor));

                    // Without a custom viewer, the tooltip is plain text whose wording depends on
                    // whether clicking toggles visibility.
                    if (legendInformation.CustomHoverViewer == CustomHoverViewerType.None)
                    {
                        TextBlock textBlock = new TextBlock
                        {
                            Text = GetTooltipText(legendInformation),
                            VerticalAlignment = VerticalAlignment.Stretch,
                            TextAlignment = TextAlignment.Center,
                            TextTrimming = TextTrimming.None,
                            Margin = new Thickness(2)
                        };

                        HoverViewer = textBlock;
                    }
                    else
                    {
                        // The custom viewer may be null, in which case the tooltip is cleared but
                        // the expand item still becomes visible.
                        FrameworkElement? hoverControl = CreateHoverViewerControl(legendInformation, legendInformation.StorageManager);
                        HoverViewer = hoverControl;
                        ExpandedLegendContextMenuVisibility = Visibility.Visible;
                    }
                }
            }
        }

        private string GetText(IImageCorrectionLegendInformation imageCorrectionLegendInformation)
        {
            // Only null falls back to the short name; an empty override string is shown as empty
            // text.
            return TextOverride ?? imageCorrectionLegendInformation.ShortName;
        }

        /// <summary>
        /// This method is called by the framework when the <see cref="TextOverride"/> dependency property is modified and acts as a wrapper to call <see cref="OnTextOverrideChanged()"/>.
        /// </summary>
        /// <param name="obj">The dependency object where the value of the property was changed.</param>
        /// <param name="e">Contains information about the property that was changed.</param>
        [SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly", Justification = "Exception for obj is not appropriate")]
        private static void OnTextOverrideChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is CustomizableImageKey key)
            {
                key.OnTextOverrideChanged();
            }
        }

        /// <summary>
        /// Called when the <see cref="TextOverride"/> is changed.
        /// </summary>
        private void OnTextOverrideChanged()
        {
            // An override set before a layer with legend information is assigned is applied later,
            // when OnImageLayerChanged calls GetText.
            if (ImageLayer?.ImageCorrection is IImageCorrectionLegendInformation legendInformation)
            {
                // If we don't have an override for the text, display default short name text
                Text = GetText(legendInformation);
            }
        }

        /// <summary>
        /// Binds the given dependency property of this key one way to a property of the source.
        /// </summary>
        /// <param name="dependencyProperty">The dependency property to bind.</param>
        /// <param name="source">The binding source.</param>
        /// <param name="path">The path of the source property.</param>
        private void Bind(DependencyProperty dependencyProperty, object source, string path)
        {
            Binding binding = new Binding
            {
                Path = new PropertyPath(path),
                Mode = BindingMode.OneWay,
                Source = source
            };

            // Setting the binding replaces any earlier binding on the property, so rebinding to a
            // new layer drops the old source.
            BindingOperations.SetBinding(this, dependencyProperty, binding);
        }

        #endregion

        #region Override image key behavior

        /// <summary>
        /// When used with VisibilityToggling, toggles the value of the ImageLayer.Visible property when the left mouse button is clicked.  Otherwise, Handles the left mouse button down event to prevent the window header from being activated on left mouse down.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Only a single click toggles visibility; the second press of a double click has
            // ClickCount 2 and is ignored, so a double click flips visibility once, not twice.
            if (ImageKeyMode == ImageKeyMode.VisibilityToggling && ImageLayer != null && e.ClickCount == 1)
            {
                ImageLayer.Visible = !ImageLayer.Visible;
            }

            // The event is always marked handled, even when nothing is toggled, so the press never
            // reaches the window header.
            e.Handled = true;
            base.OnMouseLeftButtonDown(e);
        }

        /// <summary>
        /// Handles the left mouse button up event to prevent the window header from being activated on left mouse up.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            e.Handled = true;
            base.OnMouseLeftButtonUp(e);
        }

        #endregion

        #region Expand Legend Window
        /// <summary>
        /// Cleans up the expanded legend window when the the image key is unloaded.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event data.</param>
        private void CustomizableImageKey_Unloaded(object sender, RoutedEventArgs e)
        {
            // An open expanded legend is closed with the key so it does not outlive the control
            // that created it.
            if (ExpandedLegendWindow != null)
            {
                ExpandedLegendWindow.Close();
                ExpandedLegendWindow = null;
            }
        }

        /// <summary>
        /// Expand the legend into a detached window.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void ExpandLegend_Click(object sender, RoutedEventArgs e)
        {
            // ImageLayer is not checked for null here; the menu item is only visible after a layer
            // with a custom viewer was set.
            if (ImageLayer.ImageCorrection is IImageCorrectionLegendInformation legendInformation)
            {
                if (legendInformation.CustomHoverViewer == CustomHoverViewerType.None)
                {
                    return;
                }

                // At most one expanded window exists per key; a second request restores and
                // focuses the existing one instead of opening another.
                if (ExpandedLegendWindow == null)
                {
                    ExpandedLegendWindow = CreateExpandedLegendWindow(legendInformation, legendInformation.StorageManager);
                    if (ExpandedLegendWindow != null)
                    {
                        // Clearing the field on Closed lets the window be reopened after the user
                        // closes it.
                        ExpandedLegendWindow.Closed += OnExpandedLegendWindowClosed;
                        ExpandedLegendWindow.Show();
                    }
                }
                else
                {
                    if (ExpandedLegendWindow.WindowState == WindowState.Minimized)
                    {
                        ExpandedLegendWindow.WindowState = WindowState.Normal;
                    }

                    ExpandedLegendWindow.Activate();
                }
            }
        }

        /// <summary>
        /// Clean up window instance when closed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void OnExpandedLegendWindowClosed(object sender, EventArgs e)
        {
            ExpandedLegendWindow = null;
        }
        #endregion

        #region Export Image Data / Export Image

        /// <summary>
        /// Saves the image to an image file.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event data.</param>
        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times", Justification = "False Positive")]
        private void ExportImageSaveAs_Click(object sender, RoutedEventArgs e)
        {
            // Check that data entity has correct interface type
            if (ImageLayer.ImageCorrection is IDataEntity dataEntity)
            {
                // A null label gives an empty suggested file name.
                string? defaultFileName = (ImageLayer.ImageCorrection.Label != null ? ImageLayer.ImageCorrection.Label : string.Empty);

                FileDialogSettings fileDialogSettings = new FileDialogSettings()
                {
                    Title = Properties.Resources.ExportImageDialogTitle,
                    Filters =
                    {
                        new FileDialogFilter(Properties.Resources.ExportImageDialogFilterBitmap, "bmp"),
                        new FileDialogFilter(Properties.Resources.ExportImageDialogFilterGif, "gif"),
                        new FileDialogFilter(Properties.Resources.ExportImageDialogFilterJpg, "jpg;jpeg"),
                        new FileDialogFilter(Properties.Resources.ExportImageDialogFilterPng, "png"),
                        new FileDialogFilter(Properties.Resources.ExportImageDialogFilterTif, "tif;tiff")
                    },
                    DefaultFileName = RemoveInvalidFileNameCharacters(defaultFileName),
                    DefaultExtension = "png",
                    OverwritePrompt = true
                };

                // The dialog starts in the project's report folder when one is known, otherwise in
                // the dialog's default location.
                string reportsFolder = GetProjectsReportFolder(dataEntity);
                if (!string.IsNullOrWhiteSpace(reportsFolder))
                {
                    fileDialogSettings.InitialDirectory = reportsFolder;
                }

                // Launch the export dialog to save the image data as a single image file
                FileDialogResults results = DialogUtilities.ShowSaveFileDialog(fileDialogSettings);

                // Export Image Data to single image file.
                if (results.Success && !string.IsNullOrWhiteSpace(results.FileName))
                {
                    try
                    {
                        // FileMode.Create truncates an existing file; the dialog's overwrite
                        // prompt has already confirmed this.
                        using (FileStream stream = File.Open(results.FileName, FileMode.Create))
                        {
                            // The format follows the filter the user picked, not the extension
                            // typed, so a name ending in .png saved with the Gif filter is written
                            // as GIF.
                            FileDialogFilter selectedFilter = GetSelectedFilter(fileDialogSettings.Filters, results.SelectedFileTypeIndex);
                            ImageFileFormat imageFileFormat = ConvertSelectedFilterToExportFormat(selectedFilter);

                            ExportOperations.SaveImageAs(ImageLayer.ImageCorrection, imageFileFormat, stream);
                        }
                    }
                    catch (UnauthorizedAccessException unauthorizedAccessException)
                    {
                        using NotificationPublisher notificationPublisher = new NotificationPublisher();

                        DisplayString displayString = DisplayString.Format(() => Properties.Resources.ExportFailedAccessDenied);

                        notificationPublisher.SendNotification(new NotificationDataPublished(
                            NotificationSenderId,
                            SaveToImageFileFailedId,
                            displayString,
                            $"Export failed due to unauthorized access at the save location: {unauthorizedAccessException.Message}",
                            Severity.Warning));
                    }
                    catch (Exception exception)
                    {
                        // Any other failure is reported as a disk-full warning when the helper
                        // recognises it, otherwise as a generic export failure.
                        if (FileSystemHelper.IsDiskFullError(exception))
                        {
                            using NotificationPublisher notificationPublisher = new NotificationPublisher();
                            DisplayString displayString = DisplayString.Format(() => Properties.Resources.ExportFailedInsufficientDiskSpace);
                            notificationPublisher.SendNotification(new NotificationDataPublished(NotificationSenderId, SaveToImageFileFailedId, displayString, $"Export failed due to insufficient disk space at the save location: {exception.Message}", Severity.Warning));
                        }
                        else
                        {
                            using NotificationPublisher notificationPublisher = new NotificationPublisher();
                            DisplayString displayString = DisplayString.Format(() => Properties.Resources.ExportFailed);
                            notificationPublisher.SendNotification(new NotificationDataPublished(NotificationSenderId, SaveToImageFileFailedId, displayString, $"Export failed: {exception.Message}", Severity.Warning));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the image data to the clipboard.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event data.</param>
        private void ExportImageCopy_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Every failure, including a null layer, ends as a notification instead of
                // propagating out of the menu click.
                ExportOperations.CopyImageToClipboard(ImageLayer.ImageCorrection);
            }
            catch (Exception exception)
            {
                using NotificationPublisher notificationPublisher = new NotificationPublisher();
                DisplayString displayString = DisplayString.Format(() => Properties.Resources.ExportFailed);
                notificationPublisher.SendNotification(new NotificationDataPublished(NotificationSenderId, CopyToClipboardFailedId, displayString, $"Export failed: {exception.Message}", Severity.Warning));
            }
        }

        /// <summary>
        /// Saves the image data to a file.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event data.</param>
        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times", Justification = "False Positive")]
        private void ExportDataSaveAs_Click(object sender, RoutedEventArgs e)
        {
            // Check that data entity has correct interface type
            if (ImageLayer.ImageCorrection is IDataEntity dataEntity)
            {
                string? defaultFileName = (ImageLayer.ImageCorrection.Label == null ? string.Empty : ImageLayer.ImageCorrection.Label);

                // Only layers whose image data is a MicroscopeImage can export raw data; for any
                // other type the menu does nothing.
                if (ImageLayer.ImageCorrection.ImageData is MicroscopeImage microscopeImage)
                {
                    FileDialogSettings fileDialogSettings = new FileDialogSettings()
                    {
                        Title = Properties.Resources.ExportImageDataTitle,
                        Filters =
                        {
                            new FileDialogFilter(Properties.Resources.CsvFileFilterName, "csv"),
                            new FileDialogFilter(Properties.Resources.TsvFileFilterName, "tsv")
                        },
                        DefaultFileName = RemoveInvalidFileNameCharacters(defaultFileName),
                        DefaultExtension = "csv",
                        OverwritePrompt = true
                    };

                    string reportsFolder = GetProjectsReportFolder(dataEntity);
                    if (!string.IsNullOrWhiteSpace(reportsFolder))
                    {
                        fileDialogSettings.InitialDirectory = reportsFolder;
                    }

                    // Launch the export dialog to save the image data as a single file
                    FileDialogResults results = DialogUtilities.ShowSaveFileDialog(fileDialogSettings);

                    // Export Image Data to single file.
                    if (results.Success && !string.IsNullOrWhiteSpace(results.FileName))
                    {
                        // The chosen filter picks the delimiter, so CSV or TSV follows the filter
                        // and not the file extension.
                        FileDialogFilter selected = GetSelectedFilter(fileDialogSettings.Filters, results.SelectedFileTypeIndex);
                        try
                        {
                            microscopeImage.OutputRawData(GetProject(dataEntity), GetDelimterFromSelectedFilter(selected), results.FileName);
                        }
                        catch (UnauthorizedAccessException unauthorizedAccessException)
                        {
                            using NotificationPublisher notificationPublisher = new NotificationPublisher();

                            DisplayString displayString = DisplayString.Format(() => Properties.Resources.ExportFailedAccessDenied);

                            notificationPublisher.SendNotification(new NotificationDataPublished(
                                NotificationSenderId,
                                SaveToCsvTsvFileFailedId,
                                displayString,
                                $"Export failed due to unauthorized access at the save location: {unauthorizedAccessException.Message}",
                                Severity.Warning));
                        }
                        catch (Exception exception)
                        {
                            if (FileSystemHelper.IsDiskFullError(exception))
                            {
                                using NotificationPublisher notificationPublisher = new NotificationPublisher();
                                DisplayString displayString = DisplayString.Format(() => Properties.Resources.ExportFailedInsufficientDiskSpace);
                                notificationPublisher.SendNotification(new NotificationDataPublished(NotificationSenderId, SaveToCsvTsvFileFailedId, displayString, $"Export failed due to insufficient disk space at the save location: {exception.Message}", Severity.Warning));
                            }
                            else
                            {
                                using NotificationPublisher notificationPublisher = new NotificationPublisher();
                                DisplayString displayString = DisplayString.Format(() => Properties.Resources.ExportFailed);
                                notificationPublisher.SendNotification(new NotificationDataPublished(NotificationSenderId, SaveToCsvTsvFileFailedId, displayString, $"Export failed: {exception.Message}", Severity.Warning));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the image data to the clipboard as comma separated values.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event data.</param>
        private void ExportDataCopy_Click(object sender, RoutedEventArgs e)
        {
            // Check that data entity has correct interface type
            if (ImageLayer.ImageCorrection is IDataEntity dataEntity)
            {
                if (ImageLayer.ImageCorrection.ImageData is MicroscopeImage microscopeImage)
                {
                    byte[]? buffer = null;
                    Encoding encoding = Encoding.UTF8;

                    try
                    {
                        using (MemoryStream memoryStream = new MemoryStream())
                        {
                            // leaveOpen is true so disposing the writer does not close the memory
                            // stream before ToArray reads it.
                            using (StreamWriter streamWriter = new StreamWriter(memoryStream, encoding, 512, true))
                            {
                                microscopeImage.OutputRawData(GetProject(dataEntity), ",", streamWriter);
                                // The writer buffers up to 512 characters; without this flush the
                                // last part of the data would be missing from the buffer.
                                streamWriter.Flush();
                                buffer = memoryStream.ToArray();
                            }
                        }

                        // The bytes are decoded back into text with the same UTF-8 encoding
                        // because the clipboard takes a string.
                        using (MemoryStream memoryStream = new MemoryStream(buffer))
                        {
                            using (StreamReader streamReader = new StreamReader(memoryStream, encoding, false, 512, true))
                            {
                                // The text is placed as comma-separated values, matching the ","
                                // delimiter used above.
                                ClipboardHelper.TrySetText(streamReader.ReadToEnd(), System.Windows.TextDataFormat.CommaSeparatedValue);
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        using NotificationPublisher notificationPublisher = new NotificationPublisher();
                        DisplayString displayString = DisplayString.Format(() => Properties.Resources.ExportFailed);
                        notificationPublisher.SendNotification(new NotificationDataPublished(NotificationSenderId, CopyToClipboardFailedId, displayString, $"Export failed: {exception.Message}", Severity.Warning));
                    }
                }
            }
        }
        #endregion
    }
}
