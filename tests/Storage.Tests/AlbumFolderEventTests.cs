/*
 * Runs the storage library through its command objects and reads the results back through the
 * executor's queries. Every change goes through db.ExecCommand and every check through
 * db.Executor, on a library each test makes for itself. The cases cover moving an album into a
 * folder, merging and splitting events, merging albums, a folder's cover and thumbnail, the sort
 * order of folders rebuilt from disk, and sibling folders whose names share a prefix, such as trip
 * and trip2, kept apart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppSettings;
using uCoreServices;
using uStorage;
using uStorage.Command;
using uStorage.Data;
using Xunit;

namespace Storage.Tests
{
    /// <summary>
    /// xUnit runs the classes of one named collection one after another. These tests write the
    /// static FoldersSort setting and folders under AppSetting.RootPath, so they must not overlap
    /// with other library tests.
    /// </summary>
    [Collection("library")]
    public class AlbumFolderEventTests
    {
        [Fact]
        public void FoldersAndAlbums_AreCreatedAndMovedInTheTree()
        {
            var db = TestLibrary.CreateNew();
            var ex = db.Executor;
            // ExecCommand returns the object the command creates, and that object is used below as
            // the move target.
            var trips = db.ExecCommand(new Folder_CreateNewInFolder(ex.RootFolder, "Trips"));
            var album = db.ExecCommand(new Album_CreateNewInFolder(ex.RootFolder, "Rome"));

            // The target folder comes first, then the album.
            db.ExecCommand(new AlbumBase_MoveToFolder(trips, album));

            Assert.Contains(trips, ex.Folder_FoldersAll(ex.RootFolder));
            Assert.Contains(album, ex.Folder_AlbumsAll(trips));
            // The album is moved, not copied, so the root no longer lists it.
            Assert.DoesNotContain(album, ex.Folder_AlbumsAll(ex.RootFolder));
            Assert.Same(trips, ex.GetObjectParent(album));
        }

        [Fact]
        public void Events_MergeAndSplit_MoveTheirPictures()
        {
            var db = TestLibrary.CreateNew();
            var ex = db.Executor;
            // The two dates are four days apart. The merged event is expected to keep the earlier
            // one.
            var p1 = TestPictures.Add(db, "1.jpg", new DateTime(2020, 3, 1));
            var p2 = TestPictures.Add(db, "2.jpg", new DateTime(2020, 3, 5));
            var e1 = db.ExecCommand(new Event_CreateNew("March"));
            var e2 = db.ExecCommand(new Event_CreateNew("More March"));
            // The event-set checks below read ex.EventsSet, so both events are first added to the
            // default set.
            db.ExecCommand(new Event_AddToDefaultSet(e1));
            db.ExecCommand(new Event_AddToDefaultSet(e2));
            db.ExecCommand(new PictureFileParent_AddPictureFiles(e1, new List<PictureFile> { p1 }));
            db.ExecCommand(new PictureFileParent_AddPictureFiles(e2, new List<PictureFile> { p2 }));

            // e1 is the target. e2's pictures move into it and e2 leaves the event set.
            db.ExecCommand(new Event_Merge(e1, new List<Event> { e2 }));

            // Both sides are ordered by ObjID, so the order GetPictures returns does not matter.
            Assert.Equal(new[] { p1, p2 }.OrderBy(p => p.ObjID), ex.PictureFileParent_GetPictures(e1).OrderBy(p => p.ObjID));
            Assert.DoesNotContain(e2, ex.EventSet_Events(ex.EventsSet));
            // The start stays 1 March, the earlier of the two picture dates, even though e2's
            // picture is later.
            Assert.Equal(new DateTime(2020, 3, 1), e1.DtStart.Date);

            // The split returns a new event holding the given pictures, and those pictures leave
            // e1.
            var split = db.ExecCommand(new Event_Split(new List<PictureFile> { p2 }, "Split off"));

            Assert.Equal(new[] { p2 }, ex.PictureFileParent_GetPictures(split));
            Assert.Equal(new[] { p1 }, ex.PictureFileParent_GetPictures(e1));
            Assert.Contains(split, ex.EventSet_Events(ex.EventsSet));
        }

        [Fact]
        public void SplittingOffPicturesOfAnAlbum_MovesOnlyTheirEventLinks()
        {
            var db = TestLibrary.CreateNew();
            var ex = db.Executor;
            var inAlbum = TestPictures.Add(db, "1.jpg", new DateTime(2020, 3, 1));
            var inEvent = TestPictures.Add(db, "2.jpg", new DateTime(2020, 3, 5));
            var album = db.ExecCommand(new Album_CreateNewInFolder(ex.RootFolder, "A"));
            var march = db.ExecCommand(new Event_CreateNew("March"));
            db.ExecCommand(new Event_AddToDefaultSet(march));
            db.ExecCommand(new PictureFileParent_AddPictureFiles(album, new List<PictureFile> { inAlbum }));
            db.ExecCommand(new PictureFileParent_AddPictureFiles(march, new List<PictureFile> { inEvent }));

            // Both pictures are passed, but only inEvent had an event link. The new event gets
            // inEvent alone, and inAlbum stays in its album.
            var split = db.ExecCommand(new Event_Split(new List<PictureFile> { inAlbum, inEvent }, "Split off"));

            Assert.Equal(new[] { inEvent }, ex.PictureFileParent_GetPictures(split));
            Assert.Equal(new[] { inAlbum }, ex.PictureFileParent_GetPictures(album));
        }

        [Fact]
        public void Albums_Merge_KeepsThePicturesOfBoth()
        {
            var db = TestLibrary.CreateNew();
            var ex = db.Executor;
            var p1 = TestPictures.Add(db, "1.jpg", new DateTime(2020, 3, 1));
            var p2 = TestPictures.Add(db, "2.jpg", new DateTime(2020, 3, 5));
            var a = db.ExecCommand(new Album_CreateNewInFolder(ex.RootFolder, "A"));
            var b = db.ExecCommand(new Album_CreateNewInFolder(ex.RootFolder, "B"));
            db.ExecCommand(new PictureFileParent_AddPictureFiles(a, new List<PictureFile> { p1 }));
            db.ExecCommand(new PictureFileParent_AddPictureFiles(b, new List<PictureFile> { p2 }));

            // a keeps its own picture and gains b's, so the count is 2, while b is removed from
            // ex.Albums.
            db.ExecCommand(new Album_Merge(a, new List<Album> { b }));

            Assert.Equal(2, ex.PictureFileParent_GetPictures(a).Count);
            Assert.DoesNotContain(b, ex.Albums);
        }

        [Fact]
        public void FolderCover_IsThePictureChosen()
        {
            var db = TestLibrary.CreateNew();
            var ex = db.Executor;
            var p1 = TestPictures.Add(db, "1.jpg", new DateTime(2020, 3, 1));
            var folder = db.ExecCommand(new Folder_CreateNewInFolder(ex.RootFolder, "F"));

            // The cover is kept as the picture's ObjID, which GetCoverFileId returns.
            db.ExecCommand(new Folder_SetCover(folder, p1));

            Assert.Equal(p1.ObjID, folder.GetCoverFileId());
        }

        [Fact]
        public void FolderThumbnail_IsTheCoverOfItsFirstAlbum()
        {
            var db = TestLibrary.CreateNew();
            var ex = db.Executor;
            // These bytes are only compared back unchanged.
            byte[] thumbnail = { 1, 2, 3, 4 };
            var p1 = TestPictures.Add(db, "1.jpg", new DateTime(2020, 3, 1), thumbnail: thumbnail);
            var folder = db.ExecCommand(new Folder_CreateNewInFolder(ex.RootFolder, "Trips"));
            var album = db.ExecCommand(new Album_CreateNewInFolder(folder, "Rome"));
            db.ExecCommand(new PictureFileParent_AddPictureFiles(album, new List<PictureFile> { p1 }));

            // The folder holds no picture of its own. Its thumbnail is the one of p1, the picture
            // in its first album, and the stream is cast to MemoryStream so ToArray can read it.
            using var cover = (MemoryStream)ex.Thumbnails_GetThumbnail(folder);

            Assert.Equal(thumbnail, cover.ToArray());
        }

        [Fact]
        public void FoldersOnDisk_RebuiltByTheirCommand_FollowTheSortChosen()
        {
            var db = TestLibrary.CreateNew();
            // The names and write times run in different orders. By time the order is b (2020), c
            // (2021), a (2022), so name order matches neither sort checked below.
            foreach (var (name, changed) in new[] { ("b", new DateTime(2020, 1, 1)), ("a", new DateTime(2022, 1, 1)), ("c", new DateTime(2021, 1, 1)) })
            {
                TestPictures.Add(db, name + ".jpg", changed, folder: name);
                // Each folder's write time on disk is set to its picture's date, and the rebuilt
                // tree's order follows these times.
                Directory.SetLastWriteTime(Path.Combine(AppSetting.RootPath, name), changed);
            }
            // Reads the names of the top-level folder nodes in the order the tree lists them.
            string[] Shown() => ((VirtualFolderNode)db.Executor.VirtualFolders).Nodes.Select(n => Path.GetFileName(((VirtualFolderNode)n).Name)).ToArray();

            // The values the folders menu sets (its items' tags), the flat layout rebuilt as the tree does.
            Settings.ProjectSettings.TreePanel.FoldersSort = Enum.Parse<Tree_SortAlbums>("Oldest");
            // The tree is rebuilt after each sort change, so the new order takes effect.
            db.ExecCommand(new RebuildFoldersTree(true, false));
            // Oldest sorts ascending by write time: b 2020, c 2021, a 2022.
            Assert.Equal(new[] { "b", "c", "a" }, Shown());

            Settings.ProjectSettings.TreePanel.FoldersSort = Enum.Parse<Tree_SortAlbums>("RecentChanged");
            db.ExecCommand(new RebuildFoldersTree(true, false));
            // RecentChanged gives the reverse, newest first: a, c, b.
            Assert.Equal(new[] { "a", "c", "b" }, Shown());
        }

        [Fact]
        public void FolderContentWithNested_LeavesOutASiblingWhoseNameStartsTheSame()
        {
            var db = TestLibrary.CreateNew();
            var inTrip = TestPictures.Add(db, "1.jpg", new DateTime(2020, 1, 1), folder: "trip");
            // trip2 starts with "trip", so a plain prefix match on paths would count this picture
            // as part of trip.
            TestPictures.Add(db, "2.jpg", new DateTime(2020, 1, 2), folder: "trip2");
            db.ExecCommand(new RebuildFoldersTree(true, false));
            var trip = ((VirtualFolderNode)db.Executor.VirtualFolders).Nodes.Cast<VirtualFolderNode>().Single(n => Path.GetFileName(n.Name) == "trip");

            // Even with nested content on, only trip's own picture comes back.
            Assert.Equal(new[] { inTrip }, db.Executor.VirtualFolder_GetContent(trip, true).Cast<PictureFile>());
        }

        [Fact]
        public void RemovingAFolderOnDisk_KeepsASiblingWhoseNameStartsTheSame()
        {
            var db = TestLibrary.CreateNew();
            var gone = TestPictures.Add(db, "1.jpg", new DateTime(2020, 1, 1), folder: "trip");
            var kept = TestPictures.Add(db, "2.jpg", new DateTime(2020, 1, 2), folder: "trip2");
            db.ExecCommand(new RebuildFoldersTree(true, false));
            var trip = ((VirtualFolderNode)db.Executor.VirtualFolders).Nodes.Cast<VirtualFolderNode>().Single(n => Path.GetFileName(n.Name) == "trip");

            // Removing trip by its path must leave trip2's picture, whose path shares that prefix.
            db.ExecCommand(new RemoveFirstPathCommand(((FirstPath)trip.Object).Path, trip));

            // Of every file in the library, only trip2's picture remains.
            Assert.Equal(new[] { kept }, db.Executor.GetAllFiles());
        }
    }
}
