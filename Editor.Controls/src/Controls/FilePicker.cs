using System;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace Calretec.Controls
{
    /// <summary>
    /// Class implementing a standard file picker for open or save operations that doesn't crashed when remote
    /// paths are provided.
    /// </summary>
    public class FilePicker
    {
        private readonly FileDialog _fileDialog;

        private readonly System.Windows.Window _window;

        private FilePicker(System.Windows.Window window, FileDialog fileDialog, string title, string filter)
        {
            _window = window;
            _fileDialog = fileDialog;
            _fileDialog.Title = title;
            _fileDialog.Filter = filter;

            // Restores the process current directory after the dialog closes, so later relative
            // paths are unaffected.
            _fileDialog.RestoreDirectory = true;
        }

        public FileDialog FileDialog
        {
            get { return _fileDialog; }
        }

        /// <summary>
        /// Gets an open file picker.
        /// </summary>
        /// <param name="owner">The picker owner window.</param>
        /// <param name="title">The picker title.</param>
        /// <param name="filter">The filter of allowed files.</param>
        /// <param name="multiselect">True if the user should be able to select multiple files, false otherwise.</param>
        /// <param name="initialDirectory">The initial directory when the select open dialog.</param>
        /// <returns>An instance of the FilePicker class.</returns>
        public static FilePicker GetOpenFilePicker(System.Windows.Window owner, string title, string filter, bool multiselect, string initialDirectory = null)
        {
            var openFileDialog = new OpenFileDialog { Multiselect = multiselect };
            if (!string.IsNullOrEmpty(initialDirectory))
            {
                openFileDialog.InitialDirectory = initialDirectory;
            }

            return new FilePicker(owner, openFileDialog, title, filter);
        }

        /// <summary>
        /// Gets a save file picker.
        /// </summary>
        /// <param name="owner">The picker owner window.</param>
        /// <param name="title">The picker title.</param>
        /// <param name="filter">The filter of allowed files.</param>
        /// <param name="defaultFileName">The default file name of the picker (could be a local or intranet file name).</param>
        /// <returns>An instance of the FilePicker class.</returns>
        public static FilePicker GetSaveFilePicker(System.Windows.Window owner, string title, string filter, string defaultFileName)
        {
            var saveFileDialog = new SaveFileDialog();

            if (defaultFileName != null)
            {
                try
                {
                    saveFileDialog.InitialDirectory = Path.GetDirectoryName(defaultFileName);
                }
                catch (Exception)
                {
                    // if we can't get the folder drom the default file name , don't stress!
                }

                // Filters come as "description|pattern" pairs. Odd entries are patterns, and
                // FilterIndex is 1-based, hence i + 1. A null filter throws here whenever
                // defaultFileName is given.
                var filters = filter.Split('|');

                var usedExtension = false;

                // A trailing description without a pattern is ignored by the integer division.
                for (int i = 0; i < filters.Length / 2; i++)
                {
                    // The pattern becomes an alternation of endings. For example, "*.jpg;*.jpeg"
                    // becomes ".jpg|.jpeg". The path must start with a drive letter or a \\server
                    // prefix, so relative names never match.
                    if (new Regex(@"^(([a-zA-Z]\:)|(\\{2}\w+)\$?)(\\([^\\]+))*(" + filters[i * 2 + 1].Replace("*", string.Empty).Replace(';', '|') + @")$").IsMatch(defaultFileName))
                    {
                        saveFileDialog.FilterIndex = i + 1;
                        usedExtension = true;
                        break;
                    }
                }

                // With no matching filter the extension is dropped, leaving the dialog to add the
                // one for the selected filter. For example, "C:\a\b.xyz" becomes "b".
                if (!usedExtension)
                {
                    saveFileDialog.FileName = Path.GetFileNameWithoutExtension(defaultFileName);
                }
                else
                {
                    saveFileDialog.FileName = Path.GetFileName(defaultFileName);
                }
            }

            return new FilePicker(owner, saveFileDialog, title, filter);
        }

        /// <summary>
        /// Shows the dialog using the default/latest visited (if any) directory.
        /// </summary>
        public bool ShowDialog()
        {
            try
            {
                // A null result (dialog dismissed) counts as false.
                return _fileDialog.ShowDialog(_window) == true;
            }
            catch (Exception)
            {
                // It may be a network drive, so try to disable forcing it to resolve network path
                _fileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyComputer);
                // Retries once from My Computer. A second failure propagates to the caller.
                return _fileDialog.ShowDialog(_window) == true;
            }
        }

        /// <summary>
        /// Gets the selected file name.
        /// </summary>
        public string FileName
        {
            get
            {
                return _fileDialog.FileName;
            }
        }

        /// <summary>
        /// Gets the selected file names.
        /// </summary>
        public string[] FileNames
        {
            get
            {
                return _fileDialog.FileNames;
            }
        }
    }
}
