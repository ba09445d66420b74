namespace NORVOLOR.Mustang.Controls.Utilities
{
    /// <summary>
    /// A grouping of filter data
    /// </summary>
    public class FileDialogFilter
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the FileDialogFilter class.
        /// </summary>
        /// <param name="displayName">The display name.</param>
        /// <param name="fileExtensions">The file extensions.</param>
        public FileDialogFilter(string displayName, string fileExtensions)
        {
            // Both values are passed as-is to CommonFileDialogFilter. FileExtensions is a single
            // string that may list several extensions.
            DisplayName = displayName;
            FileExtensions = fileExtensions;
        }

        #endregion

        #region Properties

        /// <summary>
        /// A friendly display name for the filter
        /// </summary>
        public string DisplayName { get; private set; }

        /// <summary>
        /// The file extensions that make up the filter
        /// </summary>
        public string FileExtensions { get; private set; }

        #endregion
    }
}
