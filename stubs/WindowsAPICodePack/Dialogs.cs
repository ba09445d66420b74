// Stand-in for the Windows API Code Pack dialogs (not served by any registry): the members
// DialogUtilities calls, handed on to the framework's open, save and folder dialogs.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Microsoft.WindowsAPICodePack.Dialogs.Controls;
using Microsoft.WindowsAPICodePack.Shell;

namespace Microsoft.WindowsAPICodePack.Shell
{
    /// <summary>
    /// A file system item picked in a dialog.
    /// </summary>
    public class ShellObject
    {
        internal ShellObject(string parsingName)
        {
            ParsingName = parsingName;
        }

        /// <summary>Gets the full path.</summary>
        public string ParsingName { get; }
    }
}

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    /// <summary>
    /// How a dialog was closed.
    /// </summary>
    public enum CommonFileDialogResult
    {
        /// <summary>Confirmed.</summary>
        Ok,

        /// <summary>Cancelled.</summary>
        Cancel
    }

    /// <summary>
    /// One entry of a dialog's file type list, such as "Text (*.txt;*.csv)".
    /// </summary>
    public class CommonFileDialogFilter
    {
        /// <summary>Initializes the filter from a display name and a list of extensions.</summary>
        public CommonFileDialogFilter(string displayName, string extensionList)
        {
            DisplayName = displayName;
            Extensions = new Collection<string>(
                (extensionList ?? string.Empty)
                    .Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(e => e.Trim().TrimStart('*').TrimStart('.'))
                    .Where(e => e.Length > 0)
                    .ToList());
        }

        /// <summary>Gets the display name.</summary>
        public string DisplayName { get; }

        /// <summary>Gets the extensions, without "*.".</summary>
        public Collection<string> Extensions { get; }

        internal string ToFilterString()
        {
            var patterns = string.Join(";", Extensions.Select(e => "*." + e));
            return $"{DisplayName} ({patterns})|{patterns}";
        }
    }

    /// <summary>
    /// The common part of the open and save dialogs.
    /// </summary>
    public abstract class CommonFileDialog : IDisposable
    {
        private string[] fileNames = new string[0];

        /// <summary>Gets or sets the title.</summary>
        public string Title { get; set; }

        /// <summary>Gets or sets the extension added to a name typed without one.</summary>
        public string DefaultExtension { get; set; }

        /// <summary>Gets or sets the name the dialog starts with.</summary>
        public string DefaultFileName { get; set; }

        /// <summary>Gets or sets the folder the dialog starts in.</summary>
        public string InitialDirectory { get; set; }

        /// <summary>Gets or sets whether only valid file names are accepted.</summary>
        public bool EnsureValidNames { get; set; }

        /// <summary>Gets the file type filters.</summary>
        public Collection<CommonFileDialogFilter> Filters { get; } = new Collection<CommonFileDialogFilter>();

        /// <summary>Gets the extra controls; the framework dialogs show none of them.</summary>
        public Collection<CommonFileDialogControl> Controls { get; } = new Collection<CommonFileDialogControl>();

        /// <summary>Gets the one-based index of the file type chosen; -1 before the dialog is confirmed.</summary>
        public int SelectedFileTypeIndex { get; private set; } = -1;

        /// <summary>Gets the chosen file; only one may be chosen.</summary>
        public string FileName
        {
            get
            {
                if (fileNames.Length != 1)
                {
                    throw new InvalidOperationException("The dialog holds " + fileNames.Length + " file names, not one.");
                }
                return fileNames[0];
            }
        }

        /// <summary>Gets the chosen file as a shell object.</summary>
        public ShellObject FileAsShellObject => new ShellObject(FileName);

        /// <summary>Gets the chosen files.</summary>
        protected IEnumerable<string> ChosenFileNames => fileNames;

        /// <summary>Shows the dialog over an owner window.</summary>
        public CommonFileDialogResult ShowDialog(Window ownerWindow)
        {
            var result = Show(ownerWindow, out var names, out var filterIndex);
            if (result == CommonFileDialogResult.Ok)
            {
                fileNames = names;
                SelectedFileTypeIndex = filterIndex;
            }
            return result;
        }

        /// <inheritdoc />
        public void Dispose()
        {
        }

        /// <summary>Shows the framework dialog.</summary>
        protected abstract CommonFileDialogResult Show(Window ownerWindow, out string[] names, out int filterIndex);

        /// <summary>Copies the shared settings to a framework dialog and shows it.</summary>
        protected CommonFileDialogResult ShowFileDialog(Microsoft.Win32.FileDialog dialog, Window ownerWindow, out string[] names, out int filterIndex)
        {
            dialog.Title = Title ?? string.Empty;
            dialog.DefaultExt = DefaultExtension ?? string.Empty;
            dialog.FileName = DefaultFileName ?? string.Empty;
            dialog.InitialDirectory = InitialDirectory ?? string.Empty;
            dialog.ValidateNames = EnsureValidNames;
            dialog.Filter = string.Join("|", Filters.Select(f => f.ToFilterString()));
            var ok = (ownerWindow == null ? dialog.ShowDialog() : dialog.ShowDialog(ownerWindow)) == true;
            names = ok ? dialog.FileNames : new string[0];
            filterIndex = ok ? dialog.FilterIndex : -1;
            return ok ? CommonFileDialogResult.Ok : CommonFileDialogResult.Cancel;
        }
    }

    /// <summary>
    /// The open dialog, also used to pick folders.
    /// </summary>
    public class CommonOpenFileDialog : CommonFileDialog
    {
        /// <summary>Gets or sets whether the file must exist.</summary>
        public bool EnsureFileExists { get; set; }

        /// <summary>Gets or sets whether the folder must exist.</summary>
        public bool EnsurePathExists { get; set; }

        /// <summary>Gets or sets whether a folder is picked instead of files.</summary>
        public bool IsFolderPicker { get; set; }

        /// <summary>Gets or sets whether several files may be chosen.</summary>
        public bool Multiselect { get; set; }

        /// <summary>Gets the chosen files or folder.</summary>
        public IEnumerable<string> FileNames => ChosenFileNames;

        /// <inheritdoc />
        protected override CommonFileDialogResult Show(Window ownerWindow, out string[] names, out int filterIndex)
        {
            if (IsFolderPicker)
            {
                using (var folderDialog = new System.Windows.Forms.FolderBrowserDialog { Description = Title ?? string.Empty, SelectedPath = InitialDirectory ?? string.Empty })
                {
                    var ok = folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK;
                    names = ok ? new[] { folderDialog.SelectedPath } : new string[0];
                    filterIndex = -1;
                    return ok ? CommonFileDialogResult.Ok : CommonFileDialogResult.Cancel;
                }
            }
            var dialog = new Microsoft.Win32.OpenFileDialog
            {
                CheckFileExists = EnsureFileExists,
                CheckPathExists = EnsurePathExists,
                Multiselect = Multiselect
            };
            return ShowFileDialog(dialog, ownerWindow, out names, out filterIndex);
        }
    }

    /// <summary>
    /// The save dialog.
    /// </summary>
    public class CommonSaveFileDialog : CommonFileDialog
    {
        /// <summary>Gets or sets whether the default extension is always added.</summary>
        public bool AlwaysAppendDefaultExtension { get; set; }

        /// <summary>Gets or sets whether overwriting a file is confirmed first.</summary>
        public bool OverwritePrompt { get; set; }

        /// <inheritdoc />
        protected override CommonFileDialogResult Show(Window ownerWindow, out string[] names, out int filterIndex)
        {
            var dialog = new Microsoft.Win32.SaveFileDialog { AddExtension = AlwaysAppendDefaultExtension, OverwritePrompt = OverwritePrompt };
            return ShowFileDialog(dialog, ownerWindow, out names, out filterIndex);
        }
    }
}

namespace Microsoft.WindowsAPICodePack.Dialogs.Controls
{
    /// <summary>
    /// An extra control of a dialog.
    /// </summary>
    public abstract class CommonFileDialogControl
    {
        /// <summary>Gets or sets whether the control is shown prominently.</summary>
        public bool IsProminent { get; set; }
    }

    /// <summary>
    /// A combo box in a dialog; the framework dialogs cannot show it, so it keeps the selection it was given.
    /// </summary>
    public class CommonFileDialogComboBox : CommonFileDialogControl
    {
        /// <summary>Initializes the combo box.</summary>
        public CommonFileDialogComboBox(string name)
        {
        }

        /// <summary>Gets the items.</summary>
        public Collection<CommonFileDialogComboBoxItem> Items { get; } = new Collection<CommonFileDialogComboBoxItem>();

        /// <summary>Gets or sets the selected index.</summary>
        public int SelectedIndex { get; set; } = -1;
    }

    /// <summary>
    /// An item of a dialog combo box.
    /// </summary>
    public class CommonFileDialogComboBoxItem
    {
        /// <summary>Initializes the item.</summary>
        public CommonFileDialogComboBoxItem(string text)
        {
        }
    }
}
