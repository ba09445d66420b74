using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using NORVOLOR.Mustang.Controls.Properties;


namespace NORVOLOR.Mustang.Controls.Utilities
{
    /// <summary>
    /// The result of ShowOpenFileDialog
    /// </summary>
    public class FileDialogResults
    {
        #region Private Fields

        /// <summary>
        /// The list is always non-null. Each constructor builds its own copy, so later changes to a
        /// caller's collection do not show up here.
        /// </summary>
        private List<string> fileNames;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the FileDialogResults class.
        /// </summary>
        public FileDialogResults()
        {
            fileNames = new List<string>();
            Success = false;
            // -1 means no file type was chosen; it is used for cancelled or failed selections.
            SelectedFileTypeIndex = -1;
        }

        /// <summary>
        /// Initializes a new instance of the FileDialogResults class.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <param name="success">Whether the file selection was successful.</param>
        public FileDialogResults(string fileName, bool success, int selectedFileTypeIndex)
        {
            fileNames = new List<string>();
            // A null fileName is still stored as an entry, so Count is 1 even though FileName
            // returns null.
            fileNames.Add(fileName);
            Success = success;
            SelectedFileTypeIndex = selectedFileTypeIndex;
        }

        /// <summary>
        /// Initializes a new instance of the FileDialogResults class.
        /// </summary>
        /// <param name="fileNames">The file names.</param>
        /// <param name="success">Whether the file selection was successful.</param>
        public FileDialogResults(IEnumerable<string> fileNames, bool success, int selectedFileTypeIndex)
        {
            this.fileNames = new List<string>(fileNames);
            Success = success;
            SelectedFileTypeIndex = selectedFileTypeIndex;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets FileName.
        /// </summary>
        public string FileName
        {
            get
            {
                // Use FileNames when multiselect is possible, because this getter throws for more
                // than one entry. It returns null when the list is empty.
                if (fileNames.Count > 1)
                {
                    throw new System.InvalidOperationException(Resources.FileDialogResultsContainsMultipleSelectedFiles);
                }

                return fileNames.FirstOrDefault();
            }
        }

        /// <summary>
        /// Gets FileNames.
        /// </summary>
        public ReadOnlyCollection<string> FileNames
        {
            get
            {
                return fileNames.AsReadOnly();
            }
        }

        /// <summary>
        /// Gets a value indicating whether the user successfully selected one or more file.
        /// </summary>
        public bool Success { get; private set; }

        /// <summary>
        /// For the customized open dialog this holds the extension combo box index; otherwise it
        /// holds the dialog's selected filter index.
        /// </summary>
        public int SelectedFileTypeIndex { get; private set; }

        #endregion


    }
}
