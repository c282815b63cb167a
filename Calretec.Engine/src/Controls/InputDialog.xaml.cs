/*
 * Prompts for a folder name in a modal window, starting from the name the caller passes in.
 * FolderName is a dependency property, and the window is its own DataContext, so edits in the view
 * flow straight into it. OkCommand is enabled through CanOk, and Ok checks the characters before
 * closing the window with a true result. The caller then reads FolderName.
 */
using System.Windows;
using System.Windows.Controls;
using Calretec.Controls;
using Calretec.Controls.Commands;
using Calretec.Engine.Properties;

namespace Calretec.Engine.Controls
{
    /// <summary>
    /// Interaction logic for InputDialog.xaml
    /// </summary>
    public partial class FolderNameDialog : Window
    {
        /// <summary>
        /// Folder-name prompt. The name is checked only against invalid path characters, not
        /// invalid file-name characters.
        /// </summary>
        public FolderNameDialog(string folderName)
        {
            InitializeComponent();

            FolderName = folderName;

            // OkCommand raises no change notice, so it has to exist before DataContext is set or
            // the binding would never see it.
            OkCommand = new RelayCommandOld(Ok, CanOk);

            DataContext = this;
        }

        public static readonly DependencyProperty FolderNameProperty = DependencyProperty.Register(nameof(FolderName), typeof(string), typeof(FolderNameDialog), new PropertyMetadata(null, FolderName_Changed));

        #region Properties

        public RelayCommandOld OkCommand
        {
            get;
            set;
        }

        #endregion

        #region Methods

        private void Ok(object a)
        {
            foreach (char c in System.IO.Path.GetInvalidPathChars())
            {
                // The first bad character found shows the message and stops, leaving the window
                // open for editing.
                if (FolderName.AsSpan().Contains(c))
                {
                    SimpleMessageDialog.Show(this, StringTable.InvalidPathChars, null, StringTable.MessageDialog_OkDefaultButton, null, null, null, null, null, ButtonsOrder.Normal, null, false);
                    return;
                }
            }
            
            // Setting DialogResult closes the window and makes ShowDialog return true.
            DialogResult = true;
        }

        public bool CanOk(object parameter)
        {
            // An empty or null name turns OK off, so the character check in Ok never runs on null.
            return !string.IsNullOrEmpty(FolderName);
        }

        public string FolderName
        {
            get => (string)GetValue(FolderNameProperty);
            set => SetValue(FolderNameProperty, value);
        }

        private static void FolderName_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FolderNameDialog)d).OnFolderNameChanged((string)e.OldValue, (string)e.NewValue);
        }

        /// <summary>
        /// Subclasses can override this to react to FolderName changes. The base version does
        /// nothing.
        /// </summary>
        protected virtual void OnFolderNameChanged(string oldValue, string newValue)
        {
            
        }

        #endregion
    }
}
