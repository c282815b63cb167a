using Calretec.BusinessLogic;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation;
using Windows.Storage;

namespace Calretec.WinUI.Dialogs;

/// <summary>
/// What the library commands ask of the user and hand to the system, shown over a part of the
/// main window: a text or password prompt, a message, the system's share panel and the tree's
/// smart album editor.
/// </summary>
public static class CommandDialogs
{
    /// <summary>The commands of the consumers and the tree's smart album editor ask and tell over the element's window.</summary>
    public static void Attach(LibraryConsumers consumers, UIElement over)
    {
        consumers.AskText = (title, text, password) => AskAsync(over.XamlRoot, title, text, password);
        consumers.TellUser = message => Tell(over.XamlRoot, message);
        consumers.ShareFiles = files => Share(WindowOf(over), files);
        LibraryTreeCommands.EditSmartAlbum = editor => _ = new SmartAlbumEditor(editor) { XamlRoot = over.XamlRoot }.ShowAsync();
    }

    /// <summary>A prompt for a text (or a password); null when cancelled.</summary>
    public static async Task<string> AskAsync(XamlRoot root, string title, string text, bool password)
    {
        Control box = password ? new PasswordBox() : new TextBox { Text = text ?? string.Empty };
        var dialog = new ContentDialog
        {
            XamlRoot = root,
            Title = title,
            Content = box,
            PrimaryButtonText = ResourceStrings.Buttons.Ok,
            CloseButtonText = ResourceStrings.Buttons.Cancel,
            DefaultButton = ContentDialogButton.Primary,
        };
        if (await dialog.ShowAsync() != ContentDialogResult.Primary)
        {
            return null;
        }
        return box is PasswordBox passwordBox ? passwordBox.Password : ((TextBox)box).Text;
    }

    private static async void Tell(XamlRoot root, string message)
    {
        await new ContentDialog { XamlRoot = root, Content = message, CloseButtonText = ResourceStrings.Buttons.Ok }.ShowAsync();
    }

    /// <summary>The system's share panel over the window, offering the files.</summary>
    private static void Share(nint owner, List<string> files)
    {
        DataTransferManager manager = DataTransferManagerInterop.GetForWindow(owner);
        TypedEventHandler<DataTransferManager, DataRequestedEventArgs> requested = null;
        requested = async (sender, e) =>
        {
            sender.DataRequested -= requested;
            DataRequestDeferral deferral = e.Request.GetDeferral();
            try
            {
                var items = new List<IStorageItem>();
                foreach (string file in files)
                {
                    items.Add(await StorageFile.GetFileFromPathAsync(file));
                }
                e.Request.Data.Properties.Title = string.Join(", ", files.Select(Path.GetFileName));
                e.Request.Data.SetStorageItems(items);
            }
            finally
            {
                deferral.Complete();
            }
        };
        manager.DataRequested += requested;
        DataTransferManagerInterop.ShowShareUIForWindow(owner);
    }

    /// <summary>The top window the element is shown in.</summary>
    private static nint WindowOf(UIElement element) =>
        Win32Interop.GetWindowFromWindowId(element.XamlRoot.ContentIslandEnvironment.AppWindowId);
}
