/*
 * Dialog asking for a new name, checked as a file name or as a path depending on isFile. The
 * dialog is its own DataContext, and OkCommand can run only when FolderName is non-empty. Running
 * it shows a message and leaves the dialog open if the name has an invalid character; otherwise it
 * sets DialogResult to true, which closes the modal dialog. Callers then read FolderName.
 */
using Calretec.Controls.Commands;
using Calretec.Engine.Properties;
using System.IO;
using System.Windows;
using Calretec.Controls;

namespace Calretec.Engine.Controls;

/// <summary>
/// Logique d'interaction pour RenameDialog.xaml
/// </summary>
public partial class RenameDialog : Window
{
    private bool _isFile;
    private RelayCommandOld _okCommand;

    public RenameDialog(string folderName, bool isFile)
    {
        _isFile = isFile;
        InitializeComponent();
        FolderName = folderName;
        OkCommand = new RelayCommandOld(Ok, CanOk);
        DataContext = this;
        // Removes the underscore that WPF would treat as an access-key marker in the localized
        // label.
        Button.Content =
            StringTable.RenameDialog_Rename.Replace("_", string.Empty);
    }

    public static readonly DependencyProperty FolderNameProperty = DependencyProperty.Register(
        nameof(FolderName), typeof(string), typeof(RenameDialog),
        new PropertyMetadata(default(string), OnFolderNameChanged));

    public RelayCommandOld OkCommand
    {
        get => _okCommand;
        set => _okCommand = value;
    }

    private void Ok(object parameter)
    {
        if (_isFile)
        {
            // File names are checked against the invalid file-name set, which also rejects
            // separators; paths use the narrower invalid-path set.
            foreach (var c in Path.GetInvalidFileNameChars())
                if (FolderName.AsSpan().Contains(c))
                {
                    SimpleMessageDialog.Show(this, StringTable.InvalidFileNameChars, null, "[unreadable]", null, null, null, null, null, default, null, false);
                    return;
                }
        }
        else
        {
            foreach (var c in Path.GetInvalidPathChars())
                if (FolderName.AsSpan().Contains(c))
                {
                    SimpleMessageDialog.Show(this, StringTable.InvalidPathChars, null, "[unreadable]", null, null, null, null, null, default, null, false);
                    return;
                }
        }

        // Setting DialogResult closes a window opened with ShowDialog.
        DialogResult = true;
    }

    public bool CanOk(object parameter) => ! string.IsNullOrEmpty(FolderName);

    public string FolderName
    {
        get => (string)GetValue(FolderNameProperty);
        set => SetValue(FolderNameProperty, value);
    }

    private static void OnFolderNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        => ((RenameDialog)d).OnFolderNameChanged((string)e.OldValue, (string)e.NewValue);

    protected virtual void OnFolderNameChanged(string oldValue, string newValue)
    {
    }
}
