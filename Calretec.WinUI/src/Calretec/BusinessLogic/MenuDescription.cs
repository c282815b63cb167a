using System.Xml.Linq;
using uPhoto;

namespace Calretec.BusinessLogic
{
    /// <summary>
    /// The menu description that MainMenu.Translate reads: for each item of the menu bar its action
    /// (Message, the item's Tag), its caption in the current language (Title) and its name on the
    /// toolbar (appbar); and the context menus that reuse menu-bar items by their tags.
    /// </summary>
    public static class MenuDescription
    {
        private static IEnumerable<(string Message, string Title, string Appbar)> Items => new[]
        {
            ("File", ResourceStrings.Menu.File, "File"),
            ("Import", ResourceStrings.Buttons.Import, "Import"),
            ("Export", ResourceStrings.frmExportPhotos.Export_photos, "Export"),
            ("Print", ResourceStrings.SharePhotos.Print, "Print"),
            ("SendByEmail", ResourceStrings.SharePhotos.Send_by_email, "Send_by_email"),
            ("AddSafe", ResourceStrings.Protected.Add_safe, "Add_safe"),
            ("OpenSafe", ResourceStrings.Protected.Open_safe, "Open_safe"),
            ("Settings", ResourceStrings.Menu.Settings, "Settings"),
            ("ManageLibrary", ResourceStrings.frmLibraryManage.Manage_library, "Manage_library"),
            ("Edit", ResourceStrings.Menu.Edit, "Edit"),
            ("SelectAll", ResourceStrings.Menu.Select_all, "Select_all"),
            ("SelectNone", ResourceStrings.Menu.Select_none, "Select_none"),
            ("RotateClockwise", ResourceStrings.frmMain.Rotate_Clockwise, "Rotate_Clockwise"),
            ("RotateCounterclockwise", ResourceStrings.frmMain.Rotate_Counterclockwise, "Rotate_Counter_Clockwise"),
            ("FlipHorizontal", ResourceStrings.frmMain.Flip_Horizontal, "Flip_Horizontal"),
            ("SubSetFlag", ResourceStrings.Tooltips.Toolbar_Flag, "Flag"),
            ("SubSetFavorite", ResourceStrings.Tooltips.Toolbar_Favorite, "Favorite"),
            ("SubGeoTagImages", ResourceStrings.Places.Add_a_Location, "Add_a_Location"),
            ("ChangeDate", ResourceStrings.InfoPanel.Date_taken, "Date_taken"),
            ("SubProtect", ResourceStrings.Tooltips.Toolbar_Protect, "Protect"),
            ("SubUnprotect", ResourceStrings.Tooltips.Toolbar_Unprotect, "Unprotect"),
            ("SubMoveToTrash", ResourceStrings.frmMain.Trash_1, "Trash"),
            ("SubEdit", ResourceStrings.Toolbar.Edit, "Adjust"),
            ("View", ResourceStrings.Menu.View, "View"),
            ("SubSlideshow", ResourceStrings.Toolbar.Slideshow, "Slideshow"),
            ("SubOpenInExplorer", ResourceStrings.Tooltips.Toolbar_Find, "Find"),
            ("Help", ResourceStrings.Menu.Help, "Help"),
            ("ReportProblem", ResourceStrings.Menu.Report_a_problem, "Report_a_problem"),
        };

        /// <summary>The description as MainMenu.Translate reads it: MenuItem elements under xaml.</summary>
        public static string Xml => new XElement("xaml", Items.Select(i => new XElement("MenuItem",
            new XAttribute("Message", i.Message), new XAttribute("Title", i.Title), new XAttribute("appbar", i.Appbar)))).ToString();

        /// <summary>The context menu of the thumbnails and of the viewer: the menu-bar items it shows, by tag (Translate fills them).</summary>
        public static Dictionary<string, ContextMenuDesc> ThumbsMenu { get; } = new[]
        {
            "SubSetFlag", "SubSetFavorite", "RotateClockwise", "RotateCounterclockwise", "SubGeoTagImages",
            "SubProtect", "SubEdit", "SubOpenInExplorer", "SendByEmail", "SubMoveToTrash",
        }.ToDictionary(tag => tag, _ => new ContextMenuDesc());

        /// <summary>
        /// The tree's row menu and the albums header's "+" menu: each item's caption by its tag (the
        /// Delete item's tag is set for the row, as DeleteAlbum or RemoveFolder); FlyoutBinder.BindTreeMenu sets them.
        /// </summary>
        public static Dictionary<string, string> TreeMenu => new Dictionary<string, string>
        {
            ["Add_photos"] = ResourceStrings.Tree.Add_photos,
            ["Edit_smart_album"] = ResourceStrings.Tree.Edit_smart_album,
            ["Refresh_album"] = ResourceStrings.Tree.Refresh_album,
            ["Rename"] = ResourceStrings.Tree.Rename,
            ["DeleteAlbum"] = ResourceStrings.Toolbar.Delete,
            ["RemoveFolder"] = ResourceStrings.Toolbar.Delete,
            ["Open_in_Explorer"] = ResourceStrings.Tree.Open_in_Explorer,
            ["Import_folder"] = ResourceStrings.Tree.Import_folder,
            ["New_album"] = ResourceStrings.Tree.New_album,
            ["New_smart_album"] = ResourceStrings.Tree.New_smart_album,
            ["New_live_album"] = ResourceStrings.Tree.New_live_album,
            ["New_folder"] = ResourceStrings.Tree.New_folder,
        };
    }
}
