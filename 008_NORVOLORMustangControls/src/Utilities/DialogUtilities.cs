using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Media;

using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.WindowsAPICodePack.Dialogs.Controls;

using NORVOLOR.Mustang.Controls.Properties;


namespace NORVOLOR.Mustang.Controls.Utilities
{
    /// <summary>
    /// Contains helper methods for common dialogs
    /// </summary>
    public static class DialogUtilities
    {
        #region Public Methods

        /// <summary>
        /// Darkens an entire window.
        /// </summary>
        /// <param name="window">The window to darkened.</param>
        /// <remarks>
        /// The return value will null when the window could not be darkened.
        /// The return value will an instance of IDisposable if the window
        /// was darkened successfully. Dispose this object to remove the
        /// darkening effect.
        /// </remarks>
        public static IDisposable DarkenWindow(Window window, bool darkenChildren)
        {
            // Stays null until something is actually darkened, so callers can pass the result
            // straight to a using block, which accepts null.
            CompositeDisposable disposeContext = null;

            if (window != null)
            {
                // Only a visible, opaque, non-transparent window is dimmed, so a window that is
                // already dimmed at 0.6 is skipped and nested calls never stack or restore the
                // wrong opacity.
                if (window.IsVisible && !window.AllowsTransparency && window.Opacity == 1.0)
                {
                    window.Opacity = 0.6;
                    disposeContext = new CompositeDisposable();
                    // Disposing sets the opacity back to exactly 1.0, which matches the value the
                    // check above requires before dimming.
                    disposeContext.Add(Disposable.Create(() => window.Opacity = 1.0));
                }

                // Owned windows are dimmed even when the owner itself was skipped, so a hidden
                // owner can still yield a context holding only its children.
                if (darkenChildren)
                {
                    foreach (Window childWindow in window.OwnedWindows)
                    {
                        // Recursion follows OwnedWindows all the way down, so every level of owned
                        // windows is dimmed and restored together with the top window.
                        IDisposable childWindowContext = DialogUtilities.DarkenWindow(childWindow, darkenChildren);
                        if (childWindowContext != null)
                        {
                            // The context is created lazily, so a tree where nothing could be
                            // dimmed still returns null.
                            if (disposeContext == null)
                            {
                                disposeContext = new CompositeDisposable();
                            }

                            disposeContext.Add(childWindowContext);
                        }
                    }
                }
            }

            return disposeContext;
        }

        /// <summary>
        /// Shows a dialog window
        /// </summary>
        /// <param name="dialog">An instance of a window.</param>
        /// <returns>Null if the dialog was not hosted or a boolean outcome is not returned from the dialog.  Otherwise, the dialog window returns true or false.</returns>
        public static bool? ShowDialog(Window dialog)
        {
            // The owner stays dimmed only while the dialog is modal; a null owner gives a null
            // context, which the using block accepts.
            using (DarkenWindow(dialog.Owner, true))
            {
                return dialog.ShowDialog();
            }
        }


        /// <summary>
        /// Shows the open file dialog.
        /// </summary>
        /// <param name="settings">The settings for the common dialog.</param>
        /// <returns>The file names and whether the file selection succeeded.</returns>
        public static FileDialogResults ShowOpenFileDialog(FileDialogSettings settings)
        {
            using (CommonOpenFileDialog fileDialog = new CommonOpenFileDialog())
            {
                fileDialog.EnsureFileExists = true;
                fileDialog.EnsurePathExists = true;
                fileDialog.EnsureValidNames = true;
                fileDialog.IsFolderPicker = settings.IsFolderPicker;
                fileDialog.Multiselect = settings.Multiselect;

                // Open and save dialogs keep separate remembered folders, passed by ref so
                // ShowFileDialog can update the right one.
                return ShowFileDialog(fileDialog, settings, ref lastOpenDirectory);
            }
        }

        /// <summary>
        /// Shows the open file dialog with a custom combo box of file extensions.
        /// </summary>
        /// <param name="settings">The settings for the common dialog.</param>
        /// <param name="imageExtensions">The image extensions to add to the combo box.</param>
        /// <returns>The file names and whether the file selection succeeded.</returns>
        public static FileDialogResults ShowCustomizedOpenFileDialog(FileDialogSettings settings, IEnumerable<string> imageExtensions)
        {
            using (CommonOpenFileDialog fileDialog = new CommonOpenFileDialog())
            {
                fileDialog.EnsureFileExists = true;
                fileDialog.EnsurePathExists = true;
                fileDialog.EnsureValidNames = true;
                fileDialog.IsFolderPicker = settings.IsFolderPicker;

                // With no extensions the combo box is left out and the result keeps the dialog's
                // own SelectedFileTypeIndex.
                if (imageExtensions != null && imageExtensions.Any())
                {
                    CommonFileDialogComboBox comboBox = new CommonFileDialogComboBox("extensions");
                    foreach (var extension in imageExtensions)
                    {
                        comboBox.Items.Add(new CommonFileDialogComboBoxItem(extension));
                    }

                    // The first extension starts selected, so the index read back after the dialog
                    // closes is never -1 while the list is non-empty.
                    comboBox.SelectedIndex = 0;
                    comboBox.IsProminent = true;
                    fileDialog.Controls.Add(comboBox);

                    FileDialogResults fileDialogResults = ShowFileDialog(fileDialog, settings, ref lastOpenDirectory);
                    // The combo box index replaces the filter index here. FileName throws if more
                    // than one file comes back, which cannot happen because Multiselect is never
                    // turned on in this method.
                    return new FileDialogResults(fileDialogResults.FileName, fileDialogResults.Success, comboBox.SelectedIndex);
                }

                return ShowFileDialog(fileDialog, settings, ref lastOpenDirectory);
            }
        }


        /// <summary>
        /// Shows the save file dialog.
        /// </summary>
        /// <param name="settings">The settings for the common dialog.</param>
        /// <returns>The file name and whether the file selection succeeded.</returns>
        public static FileDialogResults ShowSaveFileDialog(FileDialogSettings settings)
        {
            using (CommonSaveFileDialog fileDialog = new CommonSaveFileDialog())
            {
                // AlwaysAppendDefaultExtension means the saved name gets the default extension,
                // which may come from the first filter when none was given.
                fileDialog.AlwaysAppendDefaultExtension = true;
                fileDialog.EnsureValidNames = true;
                fileDialog.OverwritePrompt = settings.OverwritePrompt;

                return ShowFileDialog(fileDialog, settings, ref lastSaveDirectory);
            }
        }

        /// <summary>
        /// Walks up the visual tree from the control and returns the first Window it meets, or the
        /// control itself if it is a Window. Returns null when no Window is found above it.
        /// </summary>
        public static Window GetContainingWindow(DependencyObject control)
        {
            Window containingWindow = control as Window;

            while (control != null && containingWindow == null)
            {
                control = VisualTreeHelper.GetParent(control);
                containingWindow = control as Window;
            }

            return containingWindow;
        }

        /// <summary>
        /// Returns the first active window. If none is active, for example while the application is
        /// in the background, it falls back to MainWindow, which may be null.
        /// </summary>
        public static Window FindActiveWindow()
        {
            Window activeWindow = Application.Current.MainWindow;
            foreach (Window window in Application.Current.Windows)
            {
                if (window.IsActive)
                {
                    activeWindow = window;
                    break;
                }
            }

            return activeWindow;
        }

        #endregion

        #region Private Methods

        private static FileDialogResults ShowFileDialog(CommonFileDialog dialog, FileDialogSettings settings, ref string lastUsedDirectory)
        {
            dialog.DefaultExtension = settings.DefaultExtension;
            dialog.DefaultFileName = settings.DefaultFileName;
            dialog.Title = settings.Title;

            // An explicit InitialDirectory always wins. Otherwise the remembered folder is used,
            // reset to Documents when it no longer exists.
            if (string.IsNullOrEmpty(settings.InitialDirectory))
            {
                // Set the InitialDirectory to the lastUsedDirectory
                if (!System.IO.Directory.Exists(lastUsedDirectory))
                {
                    lastUsedDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }

                dialog.InitialDirectory = lastUsedDirectory;
            }
            else
            {
                // Set the InitialDirectory to the settings
                dialog.InitialDirectory = settings.InitialDirectory;
            }

            // Filters are appended to the dialog's list, so each call needs a fresh dialog
            // instance, as the public methods provide.
            foreach (FileDialogFilter filter in settings.Filters)
            {
                CommonFileDialogFilter commonFilter = new CommonFileDialogFilter(filter.DisplayName, filter.FileExtensions);
                dialog.Filters.Add(commonFilter);
            }

            // With no DefaultExtension set, the first extension of the first filter is used. For
            // example, a filter of "*.txt;*.csv" gives "txt".
            if (dialog.DefaultExtension == null)
            {
                CommonFileDialogFilter commonFilter = dialog.Filters.FirstOrDefault();
                if (commonFilter != null)
                {
                    dialog.DefaultExtension = commonFilter.Extensions.FirstOrDefault();
                }
            }

            // The owner is dimmed only while the native dialog is open and is restored before any
            // result is built.
            using (DarkenWindow(settings.OwnerWindow, darkenChildren: true))
            {
                if (dialog.ShowDialog(settings.OwnerWindow) == CommonFileDialogResult.Ok)
                {
                    try
                    {
                        // A PathTooLongException only skips remembering the folder; the selection
                        // itself is still returned as a success.
                        lastUsedDirectory = GetLastUsedDirectory(dialog);
                    }
                    catch (System.IO.PathTooLongException)
                    {
                        // Not a major error. Skip this step when the file name is too long.
                    }

                    return GetFileDialogResults(dialog);
                }
            }

            // A cancelled dialog gives Success false, no file names and SelectedFileTypeIndex -1.
            return new FileDialogResults();
        }

        private static string GetLastUsedDirectory(CommonFileDialog dialog)
        {
            CommonOpenFileDialog openFileDialog = dialog as CommonOpenFileDialog;
            if (openFileDialog != null)
            {
                // For an open dialog the folder of the first selected item is remembered, which
                // also covers multiselect.
                return System.IO.Path.GetDirectoryName(openFileDialog.FileNames.First());
            }
            else
            {
                return System.IO.Path.GetDirectoryName(dialog.FileName);
            }
        }

        private static FileDialogResults GetFileDialogResults(CommonFileDialog dialog)
        {
            CommonOpenFileDialog openFileDialog = dialog as CommonOpenFileDialog;
            if (openFileDialog != null)
            {
                return new FileDialogResults(openFileDialog.FileNames, true, dialog.SelectedFileTypeIndex);
            }
            else
            {
                // The save path comes from the shell object's parsing name rather than from
                // FileName.
                return new FileDialogResults(dialog.FileAsShellObject.ParsingName, true, dialog.SelectedFileTypeIndex);
            }
        }

        #endregion

        #region Private Static Fields

        /// <summary>
        /// Both remembered folders start at the user's Documents folder and are shared across all
        /// callers for the life of the process.
        /// </summary>
        private static string lastOpenDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        private static string lastSaveDirectory = lastOpenDirectory;

        #endregion
    }
}
