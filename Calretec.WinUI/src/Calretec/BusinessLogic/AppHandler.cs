using Microsoft.UI.Xaml.Media;
using uCoreServices;

namespace Calretec.BusinessLogic
{
    /// <summary>An outside program the selected photos can be opened with.</summary>
    public class AppHandler
    {
        public string Name { get; set; }

        public string Path { get; set; }

        public ImageSource IconSource { get; set; }

        /// <summary>Opens the selected photos in the program.</summary>
        public void Open()
        {
            List<string> files = DataContext.Instance.Selection
                .Select(t => (t.DBObject as uStorage.Data.PictureFile)?.GetFullFilePath())
                .Where(f => !string.IsNullOrEmpty(f)).ToList();
            if (files.Count > 0)
            {
                Calretec.Platform.Process.StartShell(Path, string.Join(" ", files.Select(f => "\"" + f + "\"")));
            }
        }
    }

    /// <summary>Shows the menu of the programs the selection can be edited with.</summary>
    public class ToolbarShowEditMenu
    {
        public List<AppHandler> apps;
        public ToolbarShowEditMenu(List<AppHandler> apps) { this.apps = apps; }
    }
}
