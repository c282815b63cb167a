/*
 * Drives the library's commands end to end by publishing, on the shared Messages bus, the message
 * a menu, toolbar or panel sends. Afterwards each test checks the database, the pictures' metadata
 * or DataContext's view and selection. Most tests first call LibraryShowing, which points
 * AppSetting.RootPath at a new temporary folder, drops the database instances and shows the new
 * pictures, all selected. A LibraryConsumers instance, disposed by using, handles the messages.
 * Its delegates (AskText, TellUser, ShellOpen, ChooseFolder) take the place of dialogs, so prompts
 * are answered from a list and opened targets are recorded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using AppSettings;
using Calretec.BusinessLogic;
using Calretec.UI.Keywords;
using GraphicProcessor;
using uCoreServices;
using uCoreServices.BusinessLogic;
using uCoreServices.Enumerations;
using uCoreServices.FAL;
using uPhoto.Controls;
using uStorage;
using uStorage.Command;
using uStorage.Data;
using Xunit;

namespace Calretec.WinUI.Tests;

/// <summary>The commands of the menus, the toolbar and the panels, through the consumers.</summary>
public class CommandTests
{
    /// <summary>
    /// Written as the content of every picture file, and compared byte for byte with the exported
    /// copy.
    /// </summary>
    private static readonly byte[] Jpeg = { 0xFF, 0xD8, 0xFF, 0xE0, 0x00, 0x10, 0x4A, 0x46, 0x49, 0x46, 0x00, 0x01, 0xFF, 0xD9 };

    /// <summary>A new library holding the pictures, shown and all selected.</summary>
    private static List<PictureFile> LibraryShowing(params string[] names)
    {
        // A new GUID per call gives each library its own folder, so tests never see each other's
        // files.
        string dir = Path.Combine(Path.GetTempPath(), "winui-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        // The settings are pointed at the new folder before the database instances are dropped, so
        // the library reached next through DB starts empty.
        AppSetting.RootPath = dir;
        DB.DropInstances();
        var pictures = new List<PictureFile>();
        foreach (string name in names)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllBytes(path, Jpeg);
            // Every picture is added with the same hand-made import result: a fixed digitized
            // date, no keywords, and Length equal to the bytes just written.
            var import = new FileImportResult
            {
                Metadata = new MetaData_GeneralItem { EXIF_TimeDigitized = new DateTime(2024, 5, 1), IPTC_Keywords = new List<string>(), Length = Jpeg.Length },
                MemoryStream = new MemoryStream(new byte[] { 1, 2, 3 }),
            };
            pictures.Add(DB.DBInstance.Executor.sAddFile(new FileInfoExt(path), import, out _));
        }
        // Set before Navigate, which fills Thumbnails with the pictures passed to it.
        DataContext.Instance.LoadItems = LibraryItems.For;
        DataContext.Instance.Navigate(pictures);
        DataContext.Instance.SetSelection(DataContext.Instance.Thumbnails);
        return pictures;
    }

    /// <summary>Consumers whose prompts answer from the list, in order.</summary>
    private static LibraryConsumers Answering(params string[] answers)
    {
        // Each prompt takes the next answer and ignores its three arguments. For example,
        // Answering("Private", "pw1") gives "Private", then "pw1", then null for every later
        // prompt.
        var queue = new Queue<string>(answers);
        return new LibraryConsumers { AskText = (_, _, _) => Task.FromResult(queue.Count > 0 ? queue.Dequeue() : null) };
    }

    private static byte[] Read(string path)
    {
        try
        {
            // An IOException, such as a file still held by the copy, reads as no bytes. The export
            // poll then keeps waiting instead of failing.
            return File.ReadAllBytes(path);
        }
        catch (IOException)
        {
            return Array.Empty<byte>();
        }
    }

    [Fact]
    public void A_click_selects_the_item_ctrl_adds_or_removes_and_shift_takes_the_range()
    {
        LibraryShowing("a.jpg", "b.jpg", "c.jpg", "d.jpg");
        List<ThumbInfo> shown = DataContext.Instance.Thumbnails.ToList();
        DataContext context = DataContext.Instance;

        // Select takes the shown list, the item clicked, Ctrl and Shift. A plain click on b gives
        // [b]. Ctrl on d gives [b, d]. Ctrl on b again removes it, leaving [d].
        context.Select(shown, shown[1], false, false);
        Assert.Equal(new[] { shown[1] }, context.Selection);
        context.Select(shown, shown[3], true, false);
        Assert.Equal(new[] { shown[1], shown[3] }, context.Selection);
        context.Select(shown, shown[1], true, false);
        Assert.Equal(new[] { shown[3] }, context.Selection);

        // The range runs from the item clicked last without Shift.
        context.Select(shown, shown[3], false, false);
        // The anchor is d (index 3) and Shift is clicked on b (index 1), so indices 1 to 3 are
        // selected. The order is sorted because Selection's own order is not part of the check.
        context.Select(shown, shown[1], false, true);
        Assert.Equal(new[] { shown[1], shown[2], shown[3] }, context.Selection.OrderBy(shown.IndexOf));
        // The thumbnails' IsSelected flags must follow the selection.
        Assert.Equal(new[] { false, true, true, true }, shown.Select(t => t.IsSelected));

        // A click on no item clears the selection.
        context.Select(shown, null, false, false);
        Assert.Empty(context.Selection);
    }

    [Fact]
    public void Add_safe_creates_one_and_open_safe_opens_it_only_with_its_password()
    {
        LibraryShowing("a.jpg");
        var told = new List<string>();
        using LibraryConsumers consumers = Answering("Private", "pw1", "wrong", "pw1");
        consumers.TellUser = told.Add;

        Messages.Instance.Publish(new MenuExecuteAction("AddSafe"));
        Safe safe = Assert.Single(DB.DBInstance.Executor.Safes);
        Assert.Equal("Private", safe.Name);
        // The safes page shows it.
        Assert.IsType<Calretec.Models.Node_Protected>(DataContext.Instance.CurrentState.SelectedObject);
        Assert.Same(safe, Assert.Single(DataContext.Instance.Thumbnails).DBObject);
        // Closed here so that OpenSafe has to ask for the password.
        DB.DBInstance.ExecCommand(new Safe_CloseSafeBySafe(safe));

        Messages.Instance.Publish(new MenuExecuteAction("OpenSafe"));
        Assert.False(safe.IsOpened());
        // The wrong password leaves the safe closed and tells the user exactly once.
        Assert.Single(told);

        Messages.Instance.Publish(new MenuExecuteAction("OpenSafe"));
        Assert.True(safe.IsOpened());
        // The right password opens it and adds no message.
        Assert.Single(told);
    }

    [Fact]
    public void Protect_puts_the_selection_into_a_new_safe_and_unprotect_takes_it_out()
    {
        PictureFile pic = LibraryShowing("a.jpg")[0];
        using LibraryConsumers consumers = Answering("Private", "pw1");

        Messages.Instance.Publish(new ToolbarClickHandler(ContextItem.SubProtect));
        Safe safe = Assert.Single(DB.DBInstance.Executor.Safes);
        Assert.Contains(pic, DB.DBInstance.Executor.Safe_GetSafedObjects(safe));

        // The safe itself stays; only its content is taken out.
        Messages.Instance.Publish(new ToolbarClickHandler(ContextItem.SubUnprotect));
        Assert.Empty(DB.DBInstance.Executor.Safe_GetSafedObjects(safe));
    }

    [Fact]
    public void Menu_items_named_after_toolbar_commands_run_them()
    {
        PictureFile pic = LibraryShowing("a.jpg")[0];
        using var consumers = new LibraryConsumers();

        // The menu item's name is the toolbar command's enum name.
        Messages.Instance.Publish(new MenuExecuteAction(nameof(ContextItem.SubSetFlag)));
        Assert.True(pic.Tagged);

        Messages.Instance.Publish(new MenuExecuteAction("SelectNone"));
        Assert.Empty(DataContext.Instance.Selection);
    }

    [Fact]
    public void Place_and_date_edits_reach_the_pictures()
    {
        PictureFile pic = LibraryShowing("a.jpg")[0];
        using LibraryConsumers consumers = Answering("Montmartre, Paris, Ile-de-France, France", "2020-03-04T10:30:00", " ");

        Messages.Instance.Publish(new PlacesElementSelected(null, null));
        Assert.Equal(("Montmartre", "Paris", "Ile-de-France", "France"),
            (pic.MetaDataArray.IPTC.SubLocation, pic.MetaDataArray.IPTC.City, pic.MetaDataArray.IPTC.ProvinceState, pic.MetaDataArray.IPTC.Country));
        Location place = Assert.Single(DB.DBInstance.Executor.Geo_Get(pic));
        Assert.Equal("Paris", place.IPTC.City);

        Messages.Instance.Publish(new MenuExecuteAction("ChangeDate"));
        Assert.Equal(new DateTime(2020, 3, 4, 10, 30, 0), pic.MetaDataArray.EXIF_TimeDigitized);

        // An empty place takes the picture out of its place.
        Messages.Instance.Publish(new ToolbarClickHandler(ContextItem.SubGeoTagImages));
        Assert.True(pic.MetaDataArray.IPTC.IsEmpty());
        // The whitespace-only answer counts as empty: the IPTC place is cleared and the picture's
        // location link is removed.
        Assert.Empty(DB.DBInstance.Executor.Geo_Get(pic));
    }

    [Fact]
    public void Keywords_are_changed_set_from_the_edit_panel_and_searched()
    {
        List<PictureFile> pics = LibraryShowing("a.jpg", "b.jpg");
        using LibraryConsumers consumers = Answering("ocean");
        // Both pictures are selected, so both get "sea" and "boat".
        Messages.Instance.Publish(new KeywordAddKeywords("sea, boat"));

        // The prompt answers "ocean", so "sea" is renamed on every picture that has it. pics[0]
        // becomes boat, ocean.
        Messages.Instance.Publish(new InfoPanelKeywordChange("sea"));
        Assert.Equal(new[] { "boat", "ocean" }, pics[0].MetaDataArray.IPTC_Keywords.OrderBy(k => k));

        // Edit mode: a click adds the keyword to the selected photos, whose other keywords stay.
        Messages.Instance.Publish(new KeywordSwitchToEdit());
        DataContext.Instance.SetSelection(DataContext.Instance.Thumbnails.Where(t => t.DBObject == pics[1]));
        Messages.Instance.Publish(new KeywordClick(new KeywordInfo("harbour", KeywordBadgeType.Read), false));
        // In edit mode only pics[1] is selected, so it alone gains "harbour".
        Assert.Equal(new[] { "boat", "harbour", "ocean" }, pics[1].MetaDataArray.IPTC_Keywords.OrderBy(k => k));
        Assert.Equal(new[] { "boat", "ocean" }, pics[0].MetaDataArray.IPTC_Keywords.OrderBy(k => k));

        // Search mode: the photos with the keyword are shown.
        Messages.Instance.Publish(new KeywordSwitchToSearch());
        Messages.Instance.Publish(new KeywordClick(new KeywordInfo("harbour", KeywordBadgeType.Read), false));
        // In search mode the same click filters the view, and only pics[1] has "harbour".
        Assert.Equal(new[] { pics[1] }, DataContext.Instance.Thumbnails.Select(t => t.DBObject));
    }

    [Fact]
    public void Add_makes_an_album_of_the_selected_photos_and_merge_joins_albums()
    {
        List<PictureFile> pics = LibraryShowing("a.jpg", "b.jpg");
        using LibraryConsumers consumers = Answering("Trip", "More");
        InstanceExecutor executor = DB.DBInstance.Executor;

        // The answer "Trip" names an album made from both selected pictures, and the view moves to
        // it.
        Messages.Instance.Publish(new ToolbarAddNewItem());
        Album trip = Assert.IsType<Album>(DataContext.Instance.CurrentState.SelectedObject);
        Assert.Equal(2, executor.PictureFileParent_GetPictures(trip).Count);

        // Going back to the pictures lets the second album be made from a only, named "More".
        DataContext.Instance.NavigationBackExec(trip);
        DataContext.Instance.SetSelection(DataContext.Instance.Thumbnails.Where(t => t.DBObject == pics[0]));
        Messages.Instance.Publish(new ToolbarAddNewItem());
        Assert.Equal(2, executor.Albums.Count());

        // "My albums" shows both; merging them keeps one with the photos of both.
        DataContext.Instance.Navigate(executor.RootFolder);
        DataContext.Instance.SetSelection(DataContext.Instance.Thumbnails);
        // Trip holds {a, b} and More holds {a}. The one album kept holds their union, two
        // pictures.
        Messages.Instance.Publish(new ToolbarClickHandler(ContextItem.SubMergeAlbums));
        Album kept = Assert.Single(executor.Albums);
        Assert.Equal(2, executor.PictureFileParent_GetPictures(kept).Count);
    }

    [Fact]
    public void The_info_panel_follows_the_selection_and_its_model_takes_the_edits()
    {
        List<PictureFile> pics = LibraryShowing("a.jpg", "b.jpg");
        using var consumers = new LibraryConsumers();
        // Given while both are selected, so both pictures get "sea".
        Messages.Instance.Publish(new KeywordAddKeywords("sea"));
        // The panel observes on the UI thread: here, the publishing thread.
        MessagesExtensions.UIScheduler = System.Reactive.Concurrency.ImmediateScheduler.Instance;
        var panel = new Calretec.WinUI.ViewModels.InfoPanelViewModel();
        panel.Attach();

        DataContext.Instance.SetSelection(DataContext.Instance.Thumbnails.Where(t => t.DBObject == pics[0]));
        Assert.Same(pics[0], panel.Model.Model);
        Assert.Equal(new[] { "sea" }, panel.Keywords);
        Assert.Equal(pics[0].GetFullFilePath(), panel.FilePath);
        // The rating slider's value, rounded to a star, goes to what the panel shows.
        panel.ApplyRating(3.6);
        Assert.Equal(new[] { 4, 0 }, pics.Select(p => p.MetaDataArray.Rating));

        DataContext.Instance.SetSelection(DataContext.Instance.Thumbnails);
        Assert.Equal(2, panel.PhotosCount);
        panel.ApplyRating(2);
        Assert.All(pics, p => Assert.Equal(2, p.MetaDataArray.Rating));
        // The panel is disposed before the scheduler is reset.
        panel.Dispose();
        MessagesExtensions.UIScheduler = null;
    }

    [Fact]
    public void The_menu_description_reads_as_the_main_menu_translates_it()
    {
        // As the window starts (PhotolifeViewModel): the menu takes the description, the toolbar
        // reads its captions from it. The menu and its bar are WinUI controls, so the menu is made
        // without its constructor: its bar stays null and only the description is read.
        var menu = (Calretec.WinUI.MainMenu)RuntimeHelpers.GetUninitializedObject(typeof(Calretec.WinUI.MainMenu));
        // Only the description is read, so Translate works on the instance made without its
        // constructor.
        menu.Translate(MenuDescription.Xml, MenuDescription.ThumbsMenu);
        var toolbar = (Calretec.WinUI.ViewModels.ToolbarViewModel)RuntimeHelpers.GetUninitializedObject(typeof(Calretec.WinUI.ViewModels.ToolbarViewModel));
        toolbar.Translate();

        // The captions expected are the command names themselves, as the description gives them
        // here.
        Assert.Equal(("RotateClockwise", "RotateCounterclockwise"), (toolbar.CaptionRotateClockWise, toolbar.CaptionRotateCounterClockWise));
    }

    [Fact]
    public void Email_goes_to_the_mail_client_and_export_copies_into_the_folder_chosen()
    {
        PictureFile pic = LibraryShowing("a b.jpg")[0];
        string folder = Directory.CreateTempSubdirectory("export").FullName;
        // A file of the same name is already in the folder, so the export must not overwrite it.
        File.WriteAllBytes(Path.Combine(folder, "a b.jpg"), new byte[] { 1 });
        var opened = new List<string>();
        // ShellOpen records the target instead of launching it, and ChooseFolder always answers
        // the prepared folder.
        using var consumers = new LibraryConsumers { ShellOpen = (target, _) => opened.Add(target), ChooseFolder = () => Task.FromResult(folder) };

        Messages.Instance.Publish(new ToolbarClickHandler(ContextItem.SubEmail));
        string mail = Assert.Single(opened);
        // The space in the file name is escaped, so "a b.jpg" appears as a%20b.jpg in the subject.
        Assert.StartsWith("mailto:?subject=a%20b.jpg&body=", mail);
        Assert.Contains(Uri.EscapeDataString(pic.GetFullFilePath()), mail);

        // The copy runs off the UI thread; a name already in the folder gets a number.
        Messages.Instance.Publish(new ToolbarClickHandler(ContextItem.Export));
        // "a b.jpg" is taken, so the copy gets the number 2.
        string copy = Path.Combine(folder, "a b (2).jpg");
        // Polls for up to 5000 ms until the copy exists and its bytes equal the written content.
        Assert.True(System.Threading.SpinWait.SpinUntil(() => File.Exists(copy) && Read(copy).SequenceEqual(Jpeg), 5000));
    }
}
