/*
 * Checks the library tree, the commands on it, and the pages and tabs that navigation opens.
 * LibraryTree gives the sections and the albums header, and LibraryTreeCommands creates, drops,
 * renames and deletes. NavigationHost.PageTypeFor maps the current state to its page, and
 * NavigationBarButtons messages carry the photo tabs, which the tests collect so they can check
 * the latest one. NewLibrary resets the static root and database and points DataContext at real
 * library items before each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppSettings;
using Calretec.BusinessLogic;
using Calretec.Models;
using GraphicProcessor;
using uCoreServices;
using uCoreServices.BusinessLogic;
using uCoreServices.FAL;
using uCoreServices.TreeView;
using uPhoto;
using uPhoto.Controls;
using uStorage;
using uStorage.Data;
using Xunit;

namespace Calretec.WinUI.Tests;

public class TreeNavigationTests
{
    private static readonly byte[] Jpeg = { 0xFF, 0xD8, 0xFF, 0xE0, 0x00, 0x10, 0x4A, 0x46, 0x49, 0x46, 0x00, 0x01, 0xFF, 0xD9 };

    /// <summary>A new library in a temporary folder, holding one picture when asked; the navigation shows what it holds.</summary>
    private static PictureFile NewLibrary(bool withPicture)
    {
        string dir = Path.Combine(Path.GetTempPath(), "winui-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        AppSetting.RootPath = dir;
        DB.DropInstances();
        // Set even for an empty library, so every navigation in these tests loads what the library
        // holds.
        DataContext.Instance.LoadItems = LibraryItems.For;
        if (!withPicture)
        {
            return null;
        }
        string path = Path.Combine(dir, "harbour.jpg");
        File.WriteAllBytes(path, Jpeg);
        var import = new FileImportResult
        {
            Metadata = new MetaData_GeneralItem { EXIF_TimeDigitized = new DateTime(2024, 5, 1), IPTC_Keywords = new List<string>(), Length = Jpeg.Length },
            MemoryStream = new MemoryStream(new byte[] { 1, 2, 3 }),
        };
        return DB.DBInstance.Executor.sAddFile(new FileInfoExt(path), import, out _);
    }

    /// <summary>
    /// Read afresh on each call, so it shows the albums header's children as they are after each
    /// command.
    /// </summary>
    private static List<string> AlbumNames() =>
        LibraryTree.Children(DB.DBInstance.Executor, LibraryTree.Albums(DB.DBInstance.Executor)).Select(n => n.Name).ToList();

    [Fact]
    public void The_tree_shows_the_sections_and_the_albums_its_menus_and_drops_change()
    {
        PictureFile pic = NewLibrary(withPicture: true);
        InstanceExecutor executor = DB.DBInstance.Executor;

        // Assert.Equal compares in order, so the sections must come in exactly this sequence.
        Assert.Equal(new Node_Base[] { LibraryTree.Photos, LibraryTree.Events, LibraryTree.People, LibraryTree.Places, LibraryTree.Trash, LibraryTree.Protected, LibraryTree.Import },
            LibraryTree.Sections(executor));
        Assert.Equal(ResourceStrings.Tree.My_albums, LibraryTree.Albums(executor).Name);

        // The albums header's "new album" item, then a drop of the photo on the new album.
        var album = Assert.IsType<Album>(LibraryTreeCommands.Run("New_album", null));
        Assert.Contains(ResourceStrings.Tree.New_album, AlbumNames());
        // A photo drop on the album must add the picture to the album's contents.
        LibraryTreeCommands.Drop(Drag.Photos, new List<uCoreServices.Interfaces.IThumbObject> { pic }, album);
        Assert.Same(pic, Assert.Single(LibraryItems.For(album)).DBObject);

        // A folder's "new folder", the inline rename and the delete.
        var folder = Assert.IsType<Folder>(LibraryTreeCommands.Run("New_folder", null));
        // The name is trimmed, so " Trips " is stored as "Trips" and the rename succeeds; a blank
        // name fails, and the second value stays null in both cases.
        Assert.Equal((true, (string)null), LibraryTreeCommands.Rename(folder, " Trips "));
        Assert.Contains("Trips", AlbumNames());
        Assert.Equal((false, (string)null), LibraryTreeCommands.Rename(folder, " "));
        // Deleting the album removes its default name from the header's children; the renamed
        // folder stays.
        LibraryTreeCommands.Delete(album);
        Assert.DoesNotContain(ResourceStrings.Tree.New_album, AlbumNames());
    }

    [Fact]
    public void The_start_a_tab_and_back_open_the_pages_they_name()
    {
        NewLibrary(withPicture: false);
        using var consumers = new LibraryConsumers();
        var tabs = new List<NavigationBarButtons>();
        // Keeps every NavigationBarButtons message, so tabs.Last() is the state of the tabs after
        // the latest navigation.
        using var seen = Messages.Instance.Observe<NavigationBarButtons>().Subscribe(tabs.Add);

        // An empty library starts on the start page, with the photo tabs.
        DataContext.Instance.Navigate(LibraryTree.Start);
        Assert.Equal(typeof(Home), NavigationHost.PageTypeFor(DataContext.Instance.CurrentState));
        Assert.True(tabs.Last().visible);
        Assert.Same(LibraryTree.Photos, tabs.Last().selected);

        // The first tab is the Years node, which opens as a thumbnails page and becomes the
        // selected tab.
        Messages.Instance.Publish(new NavigationToNode(tabs.Last().nodes[0]));
        Assert.Same(LibraryTree.Years, DataContext.Instance.CurrentState.SelectedObject);
        Assert.Same(LibraryTree.Years, tabs.Last().selected);
        Assert.Equal(typeof(ThumbnailsPage), NavigationHost.PageTypeFor(DataContext.Instance.CurrentState));

        // A tree node outside the photos hides the tabs; Back brings the place and its tabs again.
        DataContext.Instance.Navigate(LibraryTree.Places);
        Assert.False(tabs.Last().visible);
        Assert.Equal(typeof(Map), NavigationHost.PageTypeFor(DataContext.Instance.CurrentState));
        Messages.Instance.Publish(new NavigationGoBack());
        Assert.Same(LibraryTree.Years, DataContext.Instance.CurrentState.SelectedObject);
        Assert.True(tabs.Last().visible);
    }

    [Fact]
    public void A_submitted_search_opens_what_it_found()
    {
        PictureFile pic = NewLibrary(withPicture: true);
        using var consumers = new LibraryConsumers();

        // An object result of type PictureParent with the picture's id opens that picture in the
        // image view.
        Messages.Instance.Publish(new SearchObjectSubmitted(new SearchObject { Id = pic.ObjID, Type = MatchedObject.PictureParent, Name = pic.Name }));
        Assert.Same(pic, DataContext.Instance.CurrentState.SelectedObject);
        Assert.Equal(typeof(ImageView), NavigationHost.PageTypeFor(DataContext.Instance.CurrentState));

        // A text search for "harbour" finds the only picture, stored as harbour.jpg, and lists it
        // on a thumbnails page.
        Messages.Instance.Publish(new SearchTextSubmitted("harbour"));
        Assert.Same(pic, Assert.Single(DataContext.Instance.Thumbnails).DBObject);
        Assert.Equal(typeof(ThumbnailsPage), NavigationHost.PageTypeFor(DataContext.Instance.CurrentState));
    }
}
