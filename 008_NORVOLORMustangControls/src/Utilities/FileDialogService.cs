using System.Collections.Generic;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace NORVOLOR.Mustang.Controls.Utilities
{
    /// <summary>
    /// Implements the IFileDialogService interface using Microsoft.WindowsAPICodePack.Dialogs.
    /// </summary>
    public class FileDialogService : IFileDialogService
    {
        #region IFileDialogService Members

        /// <summary>
        /// This method handles the creation and behavior of the opening/saving files within the software package.
        /// </summary>
        /// <param name="settings">There is a certain format for the settings needed when an OpenFileDialog or SaveFileDialog is opened.</param>
        /// <returns>FileDialogResults</returns>
        public FileDialogResults ShowOpenFileDialog(FileDialogSettings settings)
        {
            // The settings are passed on unchanged; what the result holds when the user cancels is
            // left to DialogUtilities.
            return DialogUtilities.ShowOpenFileDialog(settings);
        }

        /// <summary>
        /// This method handles the creation and behavior of the opening/saving image files within the software package.
        /// </summary>
        /// <param name="settings">There is a certain format for the settings needed when an OpenFileDialog or SaveFileDialog is opened.</param>
        /// <param name="imageExtensions">The image extension the dialog is going to be showing the user.</param> 
        /// <returns>FileDialogResults</returns>
        public FileDialogResults ShowCustomizedOpenFileDialog(FileDialogSettings settings, IEnumerable<string> imageExtensions)
        {
            // The extensions are passed along with the settings to the customised open dialog.
            return DialogUtilities.ShowCustomizedOpenFileDialog(settings, imageExtensions);
        }

        /// <summary>
        /// This method handles the creation and behavior of the saving files within the software package.
        /// </summary>
        /// <param name="settings">There is a certain format for the settings needed when an OpenFileDialog or SaveFileDialog is opened.</param>
        /// <returns>FileDialogResults</returns>
        public FileDialogResults ShowSaveFileDialog(FileDialogSettings settings)
        {
            // The settings are passed on unchanged for the save dialog.
            return DialogUtilities.ShowSaveFileDialog(settings);
        }

        #endregion
    }
}
