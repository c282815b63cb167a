using System.Linq;
using Calretec.BusinessLogic;
using uCoreServices;
using uStorage;
using uStorage.Command;
using uStorage.Data;

namespace Calretec.WinUI.ViewModels;

public partial class ButtonsBarViewModel
{
    /// <summary>Empty trash: deletes every object of the trash for good.</summary>
    private void OnTrashCan()
    {
        var all = DB.DBInstance.Executor.Trash_GetAllTrashObjects().ToList();
        if (all.Count > 0)
        {
            DB.DBInstance.ExecCommand(new Trash_BulkDelete(all));
            DataContext.Instance.Refresh();
        }
    }

    /// <summary>Closes the safe shown.</summary>
    private void OnSafebox()
    {
        if (DataContext.Instance.CurrentState?.SelectedObject is Safe safe)
        {
            DB.DBInstance.ExecCommand(new Safe_CloseSafeBySafe(safe));
            DataContext.Instance.Refresh();
        }
    }

    /// <summary>Adds a safe (the shell asks for its folder and password).</summary>
    private void OnProtectedAddSafe() => Messages.Instance.Publish(new MenuExecuteAction("AddSafe"));

    /// <summary>Opens the selected safe (the shell asks for its password).</summary>
    private void OnProtectedOpen() => Messages.Instance.Publish(new MenuExecuteAction("OpenSafe"));

    /// <summary>Closes the selected safe.</summary>
    private void OnProtectedClose()
    {
        foreach (Safe safe in DataContext.Instance.Selection.Select(t => t.DBObject).OfType<Safe>().ToList())
        {
            DB.DBInstance.ExecCommand(new Safe_CloseSafeBySafe(safe));
        }
        DataContext.Instance.Refresh();
    }

    /// <summary>Stops the upload of the web album shown.</summary>
    private void OnWebCancel()
    {
        if (DataContext.Instance.CurrentState?.SelectedObject is WebAlbum album && album.Task != null)
        {
            album.Task.Running = false;
            Messages.Instance.Publish(new WebRefreshBar(album));
        }
    }

    /// <summary>Sends the web album shown again.</summary>
    private void OnWebRetry()
    {
        if (DataContext.Instance.CurrentState?.SelectedObject is WebAlbum album)
        {
            album.HaveToRetry = false;
            Messages.Instance.Publish(new WebRefreshBar(album));
        }
    }
}
