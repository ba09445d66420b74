using System.Collections.Generic;

namespace NORVOLOR.Mustang.Controls.Utilities
{
  /// <summary>
  /// Interface contract for a file dialog service.
  /// </summary>
  public interface IFileDialogService
  {
    /// <summary>
    /// Method to show an open file dialog
    /// </summary>
    /// <param name="settings">the settings should remain unchanged after showing the open file dialog</param>
    /// <returns>the results of the dialog</returns>
    FileDialogResults ShowOpenFileDialog(FileDialogSettings settings);

    /// <summary>
    /// Method to show a customized open file dialog.
    /// </summary>
    /// <param name="settings">the settings that will be used when opening the dialog.</param>
    /// <param name="imageExtensions">the image extensions that will be added to the customized option</param>
    /// <returns>the results of the dialog.</returns>
    FileDialogResults ShowCustomizedOpenFileDialog(FileDialogSettings settings, IEnumerable<string> imageExtensions);

    /// <summary>
    /// Method to show a save file dialog.
    /// </summary>
    /// <param name="settings">the settings that will be used when opening the dialog</param>
    /// <returns>the results of the dialog.</returns>
    FileDialogResults ShowSaveFileDialog(FileDialogSettings settings);
  }
}
