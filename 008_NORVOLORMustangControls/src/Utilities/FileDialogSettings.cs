using System.Collections.Generic;
using System.Windows;



namespace NORVOLOR.Mustang.Controls.Utilities
{
    /// <summary>
    /// A grouping of settings for the common file dialog
    /// </summary>
    public class FileDialogSettings
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the FileDialogSettings class.
        /// </summary>
        public FileDialogSettings()
        {
            // Filters can only be replaced by adding to this list, so it is never null when
            // ShowFileDialog loops over it.
            Filters = new List<FileDialogFilter>();
            // Overwrite prompting is on unless a caller turns it off; only the save dialog reads
            // this value.
            OverwritePrompt = true;
            IsFolderPicker = false;
            Multiselect = false;
            // The null-conditional keeps construction working when no Application exists. In that
            // case OwnerWindow is null and nothing is dimmed.
            OwnerWindow = Application.Current?.MainWindow;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets default file extension.
        /// </summary>
        public string DefaultExtension { get; set; }

        /// <summary>
        /// Gets or sets default file name.
        /// </summary>
        public string DefaultFileName { get; set; }

        /// <summary>
        /// Gets the file dialog filters.
        /// </summary>
        public IList<FileDialogFilter> Filters { get; private set; }

        /// <summary>
        /// Gets or sets initial directory of dialog.
        /// </summary>
        public string InitialDirectory { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether an overwrite prompt is displayed.
        /// </summary>
        public bool OverwritePrompt { get; set; }

        /// <summary>
        /// Gets or sets a title for the file dialog.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Determines if the dialog should allow selecting files or folders
        /// </summary>
        public bool IsFolderPicker { get; set; }

        /// <summary>
        /// Determines if the dialog should only allow a single file to be selected, or multiple files
        /// </summary>
        public bool Multiselect { get; set; }

        /// <summary>
        /// Gets or sets the owner window of the dialog.
        /// </summary>
        public Window OwnerWindow { get; set; }

        #endregion
    }
}
