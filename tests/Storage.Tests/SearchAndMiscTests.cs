/*
 * Covers several library features on fresh libraries. Text search runs over keywords and names,
 * and album suggestions come from an album's description. It also checks the holiday list under
 * the holiday filter, duplicate groups by thumbnail, the memory card file list, and opening a
 * library whose database file is damaged and whose face index is missing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppSettings;
using uStorage.Command;
using uStorage.Data;
using Xunit;

namespace Storage.Tests
{
    [Collection("library")]
    public class SearchAndMiscTests
    {
        [Fact]
        public void Search_FindsPicturesByKeywordAndName_AndSuggestsAlbums()
        {
            var db = TestLibrary.CreateNew();
            var ex = db.Executor;
            var sea = TestPictures.Add(db, "sunset.jpg", new DateTime(2020, 6, 1), new[] { "seaside" });
            var other = TestPictures.Add(db, "city.jpg", new DateTime(2020, 6, 2), new[] { "street" });
            var album = db.ExecCommand(new Album_CreateNewInFolder(ex.RootFolder, "Summer"));
            // The search word appears in the album's description, not in its name, so the
            // suggestion has to come from the description.
            db.ExecCommand(new DbPhysical_SetDescription(album, "seaside holidays"));

            var found = ex.Search("seaside");
            // This word appears only in the file name, not in any keyword.
            var byName = ex.Search("sunset");

            Assert.Contains(sea, found);
            Assert.DoesNotContain(other, found);
            Assert.Contains(sea, byName);
            Assert.Contains(ex.Search_Suggestions("seaside"), s => s.Id == album.ObjID);
        }

        [Fact]
        public void Holidays_LeaveOutTheGroupsTheHolidayFilterTurnsOff()
        {
            var db = TestLibrary.CreateNew();
            TestPictures.Add(db, "xmas.jpg", new DateTime(2020, 12, 25));
            TestPictures.Add(db, "pumpkin.jpg", new DateTime(2020, 10, 31));
            // The filter is a shared setting, not one per library. The finally block sets the flag
            // back to true even when the assertion fails, so later tests see it on.
            var filter = uCoreServices.Settings.ProjectSettings.Family.HolidayFilter;
            filter.Christian = false;
            try
            {
                var names = db.Executor.Get_Holidays().Select(h => h.Name).ToList();
                // With the Christian group off, only Halloween is expected among the holidays of
                // the two pictures.
                Assert.Equal(new[] { "Halloween" }, names);
            }
            finally
            {
                filter.Christian = true;
            }
        }

        [Fact]
        public void Duplicates_ArePicturesWithTheSameThumbnailHash()
        {
            var db = TestLibrary.CreateNew();
            // a and b share these thumbnail bytes, while c gets TestPictures.Add's default of
            // fresh Guid bytes, so c matches neither.
            var same = new byte[] { 1, 2, 3, 4, 5 };
            var a = TestPictures.Add(db, "a.jpg", new DateTime(2020, 1, 1), thumbnail: same);
            var b = TestPictures.Add(db, "b.jpg", new DateTime(2020, 1, 1), thumbnail: same);
            var c = TestPictures.Add(db, "c.jpg", new DateTime(2020, 1, 1));

            var groups = db.Executor.GetDuplicate();

            var group = Assert.Single(groups);
            // Both sides are ordered by ObjID, so the order inside the group does not matter.
            Assert.Equal(new[] { a, b }.OrderBy(p => p.ObjID), group.PictureFiles.OrderBy(p => p.ObjID));
        }

        [Fact]
        public void MemoryCardFiles_AreRememberedAndForgotten()
        {
            var db = TestLibrary.CreateNew();
            var card = new RemovableFile { Path = "/media/card/DCIM/1.jpg", Name = "1.jpg", Size = 10, LastWriteTime = new DateTime(2021, 1, 1) };

            db.ExecCommand(new AddMemoryCardFileCommand(card));
            Assert.Contains(card, db.Executor.PhotosFromMemoryCards);

            db.ExecCommand(new RemoveMemoryCardFileCommand(new List<RemovableFile> { card }));
            Assert.DoesNotContain(card, db.Executor.PhotosFromMemoryCards);
        }

        [Fact]
        public void CorruptLibraryFile_OpensFromTheBackup_AndMissingFaceIndexIsRebuilt()
        {
            var db = TestLibrary.CreateNew();
            var album = db.ExecCommand(new Album_CreateNewInFolder(db.Executor.RootFolder, "Kept"));
            db.sSaveDB();
            // Five bytes that are not a library replace the saved database file, and the face
            // index file is removed. The reopen is still expected to hold the album and to have a
            // search index.
            File.WriteAllBytes(AppSetting.DbFile, new byte[] { 0xFF, 0x00, 0x13, 0x37, 0x42 });
            File.Delete(AppSetting.DbUsearchIndexFile);

            var reopened = TestLibrary.Reopen();

            Assert.Contains(reopened.Executor.Albums, a => a.ObjID == album.ObjID);
            Assert.NotNull(reopened.SearchIndex);
        }
    }
}
