using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using log4net;
using Microsoft.Research.DynamicDataDisplay;
using NORVOLOR.Mustang.Common;
using NORVOLOR.Mustang.Controls.ExportImage;
using NORVOLOR.Mustang.Controls.Properties;
using NORVOLOR.Mustang.Controls.Utilities;
using NORVOLOR.Mustang.Utilities;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// Represents a command that saves a graph as an image.
    /// </summary>
    public class SaveAsCommand : ICommand
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region ICommand Implementation

        /// <summary>
        /// Returns <c>true</c>.
        /// </summary>
        /// <param name="parameter">Not used, can be null.</param>
        /// <returns>Returns <c>true</c>.</returns>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Executes the command.  This tells the graph to save a renderable version of itself to the file specified by the user.
        /// </summary>
        /// <param name="parameter">An IRenderable instance.  The <paramref name="parameter"/> must derive from an IRenderable
        /// instance otherwise an <see cref="InvalidOperationException"/> is thrown.</param>
        /// <exception cref="InvalidOperationException">The <paramref name="parameter"/> is not of type IRenderable.</exception>
        public void Execute(object parameter)
        {
            var renderableContent = parameter as IRenderable;

            if (renderableContent == null)
                throw new InvalidOperationException("Saving image requires a renderable argument");

            // The default extension and file name select JPEG unless the user chooses another
            // type.
            var fileSettings = new FileDialogSettings
                               {
                                   DefaultExtension = "jpg",
                                   DefaultFileName = "Image.jpg"
                               };
            // The order of these filters matters: the selected filter index is cast straight to
            // ExportFormat, so reordering them or the enum changes which encoder is used.
            fileSettings.Filters.Add(new FileDialogFilter(Resources.ExportImageDialogFilterBitmap, "bmp"));
            fileSettings.Filters.Add(new FileDialogFilter(Resources.ExportImageDialogFilterGif, "gif"));
            fileSettings.Filters.Add(new FileDialogFilter(Resources.ExportImageDialogFilterJpg, "jpg;jpeg"));
            fileSettings.Filters.Add(new FileDialogFilter(Resources.ExportImageDialogFilterPng, "png"));
            fileSettings.Filters.Add(new FileDialogFilter(Resources.ExportImageDialogFilterTif, "tif;tiff"));

            // When the dialog is cancelled, Success is false and nothing is rendered or written.
            FileDialogResults results = DialogUtilities.ShowSaveFileDialog(fileSettings);

            if (results.Success)
            {
                // Any index with no matching enum member falls through GetEncoder to PNG.
                var exportFormat = (ExportFormat)results.SelectedFileTypeIndex;
                // Rendering waits until after the dialog, so a cancelled save never renders.
                var renderTargetBitmap = renderableContent.RenderBitmapSource(true);
                QuickSave(renderTargetBitmap, results.FileName, exportFormat, true);
            }
        }

        #endregion

        #region ICommand Events

        /// <summary>
        /// Occurs when changes occur that affect whether or not the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        #endregion

        /// <summary>
        /// Updates the results of <see cref="CanExecute"/>.
        /// </summary>
        public void UpdateCanExecuteChanged()
        {
            CanExecuteChanged.Raise(this);
        }

        /// <summary>
        /// Performs a 'Quick' save which is a save using a default rendering engine.
        /// </summary>
        /// <param name="finalImage">The baked image to save.</param>
        /// <param name="filename">The filename to save the image to.</param>
        /// <param name="exportFormat">The format to export the file as.</param>
        /// <param name="displayErrors">If <c>true</c> error messages are displayed as message boxes, otherwise they are logged and rethrown.</param>
        /// <exception cref="IOException">Can't save the image.</exception>
        /// <exception cref="SecurityException">Can't save to the specified locaiton.</exception>
        /// <exception cref="UnauthorizedAccessException">Not allowed to save to the specified locaiton.</exception>
        private static void QuickSave(BitmapSource finalImage, string filename, ExportFormat exportFormat, bool displayErrors)
        {
            // A BitmapEncoder can save only once, so a new one is created for every save.
            BitmapEncoder encoder = GetEncoder(exportFormat);

            // A null image writes nothing and shows no error.
            if (finalImage != null)
            {
                encoder.Frames.Add(BitmapFrame.Create(finalImage));

                try
                {
                    // FileMode.Create overwrites an existing file, and the using block closes the
                    // stream even when Save throws.
                    using (var stream = new FileStream(filename, FileMode.Create))
                        encoder.Save(stream);
                }
                catch (SecurityException ex)
                {
                    Log.Error("Failed to save image - SecurityException: ", ex);
                    // With displayErrors false, the error is logged and then rethrown to the
                    // caller; Execute always passes true.
                    if (displayErrors)
                    {
                        var message = string.Format(CultureInfo.CurrentCulture, "{0} : {1}", Resources.FailedToExportImageDueToSecurityException, ex.Message);
                        MessageBox.Show(message, Resources.FailedToExportImage);
                    }
                    else
                        throw;
                }
                catch (IOException ex)
                {
                    Log.ErrorFormat(CultureInfo.InvariantCulture, "Failed to save image - IOException: {0} {1}", filename, ex);
                    if (displayErrors)
                    {
                        var message = string.Format(CultureInfo.CurrentCulture, "{0} : {1}", Resources.FailedToExportImageDueToIOException, ex.Message);
                        MessageBox.Show(message, Resources.FailedToExportImage);
                    }
                    else
                        throw;
                }
                catch (UnauthorizedAccessException ex)
                {
                    Log.ErrorFormat(CultureInfo.InvariantCulture, "Failed to save image - UnauthorizedAccessException: {0} {1}", filename, ex);
                    if (displayErrors)
                    {
                        var message = string.Format(CultureInfo.CurrentCulture, "{0} : {1}", Resources.ImageExportLocationDeniedWritePermission, ex.Message);
                        MessageBox.Show(message, Resources.FailedToExportImage);
                    }
                    else
                        throw;
                }
                catch (Exception ex) //This is most likely to happen when the disk is full or a network location timed out
                {
                    Log.ErrorFormat(CultureInfo.InvariantCulture, "Failed to save image: {0} {1}", filename, ex);
                    if (displayErrors)
                    {
                        // A full disk gets its own message; every other error shows the generic
                        // text with the exception message.
                        if (FileSystemHelper.IsDiskFullError(ex))
                        {
                            var message = string.Format(CultureInfo.CurrentCulture, "{0} : {1}", Resources.FailedToExportImageAsTheDiskIsFull, ex.Message);
                            MessageBox.Show(message, Resources.FailedToExportImage);
                        }
                        else
                        {
                            var message = string.Format(CultureInfo.CurrentCulture, "{0} : {1}", Resources.FailedToExportImage, ex.Message);
                            MessageBox.Show(message, Resources.FailedToExportImage);
                        }
                    }
                    else
                        throw;
                }
            }
        }

        /// <summary>
        /// Unknown formats fall back to PNG rather than throwing.
        /// </summary>
        private static BitmapEncoder GetEncoder(ExportFormat exportFormat)
        {
            switch (exportFormat)
            {
                case ExportFormat.bmp:
                    return new BmpBitmapEncoder();
                case ExportFormat.gif:
                    return new GifBitmapEncoder();
                case ExportFormat.jpeg:
                    return new JpegBitmapEncoder();
                case ExportFormat.png:
                    return new PngBitmapEncoder();
                case ExportFormat.tiff:
                    return new TiffBitmapEncoder();
                default:
                    return new PngBitmapEncoder();
            }
        }
    }
}
