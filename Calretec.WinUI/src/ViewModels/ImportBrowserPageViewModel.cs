/*
 * Remembers the folder of the import browser between visits. Arriving restores the last import
 * path, and leaving stores the browser's current folder in the project settings.
 */
using uCoreServices;
using uCoreServices.FAL;
using uCoreServices.IO;
using WinRT;

namespace Calretec.WinUI.ViewModels;

[GeneratedBindableCustomProperty]
public partial class ImportBrowserPageViewModel : BaseViewModel<Calretec.WinUI.ImportBrowserPage, ImportBrowserPageViewModel>
{
    public ImportBrowserPageViewModel(Type viewType, uState state) : base(viewType, state)
    {
    }

    public override void OnNavigatedTo()
    {
        base.OnNavigatedTo();
        // The path is restored only if it is set and the folder still exists, so a removed folder
        // leaves the browser where it starts.
        if (!String.IsNullOrEmpty(Settings.ProjectSettings.DB.LastImportPath) &&
            FileSystem.IsDirectoryExists(
                Settings.ProjectSettings.DB.LastImportPath))
        {
            View.Browser.Browser.SetPath(Settings.ProjectSettings.DB.LastImportPath);
        }
    }

    public override void OnNavigatedFrom()
    {
        // If the browser has no current folder, null is stored as the last import path.
        Settings.ProjectSettings.DB.LastImportPath = ((FileSystemInfoExt)View.Browser.Browser.CurrentDirectory)?.FullName;
        base.OnNavigatedFrom();
    }
}
