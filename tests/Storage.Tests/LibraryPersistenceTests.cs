/*
 * Creates an album in a fresh library's root, saves, and reopens from the files. The database file
 * must exist, and the album must return with its name and among the root's albums.
 */
using System.IO;
using System.Linq;
using AppSettings;
using uStorage;
using uStorage.Command;
using Xunit;

namespace Storage.Tests
{
    [Collection("library")]
    public class LibraryPersistenceTests
    {
        [Fact]
        public void CreatedLibrary_SavedAndReopened_KeepsItsAlbum()
        {
            var db = TestLibrary.CreateNew();
            var root = db.Executor.RootFolder;
            var album = db.ExecCommand(new Album_CreateNewInFolder(root, "Holidays 2024"));
            db.sSaveDB();

            var reopened = TestLibrary.Reopen();

            Assert.True(File.Exists(AppSetting.DbFile));
            // Reopened objects are new instances, so the album is matched by ObjID.
            var again = reopened.Executor.Albums.Single(a => a.ObjID == album.ObjID);
            Assert.Equal("Holidays 2024", again.Name);
            Assert.Contains(reopened.Executor.Folder_AlbumsAll(reopened.Executor.RootFolder), a => a.ObjID == album.ObjID);
        }
    }
}
