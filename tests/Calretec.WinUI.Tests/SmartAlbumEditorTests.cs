/*
 * Checks that editing a smart album's conditions through LibraryTreeCommands changes what the
 * album shows. The library holds two pictures: harbour.jpg with the keyword "sea", and hill.jpg
 * with none. EditSmartAlbum is replaced by a delegate that plays the user in the dialog. Both file
 * names contain "h", and only hill has no keyword, so a result of hill alone shows that both rows
 * must hold.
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
using uCoreServices.FAL;
using uStorage;
using uStorage.Data;
using Xunit;

namespace Calretec.WinUI.Tests;

public class SmartAlbumEditorTests
{
    /// <summary>
    /// Writes a small file and adds it with the given keywords as its metadata, so that keyword
    /// conditions have something to match.
    /// </summary>
    private static PictureFile Add(string dir, string name, params string[] keywords)
    {
        string path = Path.Combine(dir, name);
        File.WriteAllBytes(path, new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
        var import = new FileImportResult
        {
            Metadata = new MetaData_GeneralItem { EXIF_TimeDigitized = new DateTime(2024, 5, 1), IPTC_Keywords = keywords.ToList(), Length = 4 },
            MemoryStream = new MemoryStream(new byte[] { 1, 2, 3 }),
        };
        return DB.DBInstance.Executor.sAddFile(new FileInfoExt(path), import, out _);
    }

    [Fact]
    public void The_tree_edits_a_smart_album_s_conditions_and_the_album_shows_the_photos_they_match()
    {
        string dir = Path.Combine(Path.GetTempPath(), "winui-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        AppSetting.RootPath = dir;
        DB.DropInstances();
        Add(dir, "harbour.jpg", "sea");
        PictureFile hill = Add(dir, "hill.jpg");
        // Run with a null target creates a new smart album, which the edit below receives.
        var album = (SmartAlbum)LibraryTreeCommands.Run("New_smart_album", null);

        // What the user does in the dialog: the first row asks for "h" in the file name, an added
        // row for photos with no keyword (the value offered first), and OK.
        LibraryTreeCommands.EditSmartAlbum = editor =>
        {
            var name = editor.Rows[0];
            name.Attribute = name.Attributes.Find(a => a.attribute == SAAttribute.Filename);
            name.Operation = name.Operations.Find(o => o.operation == SAOperation.Contains);
            name.Text = "h";
            editor.Add();
            // The Keyword attribute is looked up in the first row's list; this row's operation and
            // value are left as the editor offers them.
            editor.Rows[1].Attribute = name.Attributes.Find(a => a.attribute == SAAttribute.Keyword);
            editor.Save();
        };
        // Runs the edit command, which calls the delegate above with the editor; the album's
        // contents are then read through LibraryItems.For.
        LibraryTreeCommands.Run("Edit_smart_album", album);

        Assert.Same(hill, Assert.Single(LibraryItems.For(album)).DBObject);
    }
}
