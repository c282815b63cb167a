namespace Calretec.WinUI.ViewModels;

public partial class ToolbarViewModel
{
    /// <summary>The Import button: the same command as the Import menu item.</summary>
    private void BtnImport_TappedHandler()
    {
        Calretec.BusinessLogic.Messages.Instance.Publish(new Calretec.BusinessLogic.MenuExecuteAction("Import"));
    }
}
