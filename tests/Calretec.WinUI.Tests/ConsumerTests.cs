/*
 * Checks that messages published on the shared Messages bus reach the library through
 * LibraryConsumers and change the selected picture, its metadata, the view or the trash. Each test
 * first builds a fresh library holding one picture that is shown and selected. It then creates
 * LibraryConsumers, publishes messages, and checks the picture or DataContext.
 * AppSetting.RootPath, the DB instance, DataContext and Messages are all static singletons shared
 * between tests, so the assembly turns off parallel test runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppSettings;
using Calretec.BusinessLogic;
using GraphicProcessor;
using uCoreServices;
using uCoreServices.BusinessLogic;
using uCoreServices.Enumerations;
using uCoreServices.FAL;
using uPhoto.Controls;
using uStorage;
using uStorage.Data;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Calretec.WinUI.Tests;

public class ConsumerTests
{
    /// <summary>
    /// Written as the picture file's content only; the picture's metadata and thumbnail come from
    /// the FileImportResult below, not from reading these bytes.
    /// </summary>
    private static readonly byte[] Jpeg = { 0xFF, 0xD8, 0xFF, 0xE0, 0x00, 0x10, 0x4A, 0x46, 0x49, 0x46, 0x00, 0x01, 0xFF, 0xD9 };

    /// <summary>A new library in a temporary folder holding one picture, shown and selected.</summary>
    private static PictureFile LibraryWithSelectedPicture()
    {
        // A new GUID-named folder on each call, so every test starts from an empty library that no
        // other test writes to.
        string dir = Path.Combine(Path.GetTempPath(), "winui-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        // The root is set before DropInstances, so the next DB.DBInstance is built for this folder
        // rather than reusing the previous test's database.
        AppSetting.RootPath = dir;
        DB.DropInstances();
        DB db = DB.DBInstance;
        string path = Path.Combine(dir, "a.jpg");
        File.WriteAllBytes(path, Jpeg);
        // The import result supplies metadata and a thumbnail stream directly, so sAddFile needs
        // no image decoding; Length matches the 14 bytes written.
        var import = new FileImportResult
        {
            Metadata = new MetaData_GeneralItem { EXIF_TimeDigitized = new DateTime(2024, 5, 1), IPTC_Keywords = new List<string>(), Length = Jpeg.Length },
            MemoryStream = new MemoryStream(new byte[] { 1, 2, 3 }),
        };
        PictureFile pic = db.Executor.sAddFile(new FileInfoExt(path), import, out _);

        // Must be set before Navigate, so the navigation loads real library items for what it is
        // given.
        DataContext.Instance.LoadItems = LibraryItems.For;
        // A one-item list, so Thumbnails holds exactly this picture's item; selecting all
        // thumbnails then selects just this picture.
        DataContext.Instance.Navigate(new List<PictureFile> { pic });
        DataContext.Instance.SetSelection(DataContext.Instance.Thumbnails);
        return pic;
    }

    [Fact]
    public void Toolbar_flag_and_favourite_change_the_selected_pictures()
    {
        PictureFile pic = LibraryWithSelectedPicture();
        // Created after the library exists; the using ends it with the test, so its handlers do
        // not outlive the library they act on.
        using var consumers = new LibraryConsumers();

        Messages.Instance.Publish(new ToolbarClickHandler(ContextItem.SubSetFlag));
        Messages.Instance.Publish(new ToolbarClickHandler(ContextItem.SubSetFavorite));
        Assert.True(pic.Tagged);
        Assert.True(pic.Favorite);

        // Dropping the flag clears Tagged but leaves Favorite, which shows the two marks are kept
        // apart.
        Messages.Instance.Publish(new ToolbarClickHandler(ContextItem.SubFlagDrop));
        Assert.False(pic.Tagged);
        Assert.True(pic.Favorite);
    }

    [Fact]
    public void Info_panel_edits_reach_the_picture()
    {
        PictureFile pic = LibraryWithSelectedPicture();
        using var consumers = new LibraryConsumers();

        Messages.Instance.Publish(new InfoPanelSetCaption(pic, "Harbour"));
        Messages.Instance.Publish(new InfoPanelSetDescription(pic, "Boats at dawn"));
        Messages.Instance.Publish(new InfoPanelSetRating(pic, 4));
        // This message carries no picture, so it acts on the selection; the string "sea, boat"
        // must yield the trimmed keywords "sea" and "boat".
        Messages.Instance.Publish(new KeywordAddKeywords("sea, boat"));

        Assert.Equal("Harbour", pic.MetaDataArray.Caption);
        Assert.Equal("Boats at dawn", pic.MetaDataArray.Description);
        Assert.Equal(4, pic.MetaDataArray.Rating);
        Assert.Contains("sea", pic.MetaDataArray.IPTC_Keywords);
        Assert.Contains("boat", pic.MetaDataArray.IPTC_Keywords);
    }

    [Fact]
    public void Keyword_delete_removes_the_keyword_from_the_selected_pictures()
    {
        PictureFile pic = LibraryWithSelectedPicture();
        using var consumers = new LibraryConsumers();

        Messages.Instance.Publish(new KeywordAddKeywords("sea, boat"));
        // Deleting one of the two keywords must leave the other on the picture.
        Messages.Instance.Publish(new InfoPanelKeywordDelete("sea"));

        Assert.DoesNotContain("sea", pic.MetaDataArray.IPTC_Keywords);
        Assert.Contains("boat", pic.MetaDataArray.IPTC_Keywords);
    }

    [Fact]
    public void A_tree_node_shows_what_the_library_holds_for_it()
    {
        PictureFile pic = LibraryWithSelectedPicture();
        using var consumers = new LibraryConsumers();

        // A new Node_Photos instance, not LibraryTree.Photos, so the check is on the node's type
        // and on the single photo item loaded for it.
        Messages.Instance.Publish(new NavigationToNode(new Calretec.Models.Node_Photos()));

        Assert.IsType<Calretec.Models.Node_Photos>(DataContext.Instance.CurrentState.SelectedObject);
        ThumbInfo thumb = Assert.Single(DataContext.Instance.Thumbnails);
        Assert.Same(pic, thumb.DBObject);
        Assert.Equal(ItemType.Photo, thumb.Type);
    }

    [Fact]
    public void Move_to_trash_takes_the_picture_out_of_the_view()
    {
        PictureFile pic = LibraryWithSelectedPicture();
        // The test navigates to the photos section so that the trashed picture has a view to
        // leave; the selection is then set again on that view.
        DataContext.Instance.Navigate(LibraryTree.Photos);
        DataContext.Instance.SetSelection(DataContext.Instance.Thumbnails);
        using var consumers = new LibraryConsumers();

        Messages.Instance.Publish(new ToolbarClickHandler(ContextItem.SubMoveToTrash));

        // The picture must be gone both from the not-deleted files and from the thumbnails on
        // screen.
        Assert.DoesNotContain(pic, DB.DBInstance.Executor.GetPictureFiles_NotDeleted());
        Assert.Empty(DataContext.Instance.Thumbnails);
    }
}
