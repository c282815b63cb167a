/*
 * Covers moving pictures to the trash, restoring them, deleting them for good, and hiding pictures
 * in a safe. Each test works through the commands on a fresh library and finds trash records by
 * DeletedObjectID. What a closed safe hides is checked through FilesWithOutProtected and through a
 * built-in album.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using uStorage.Command;
using uStorage.Data;
using Xunit;

namespace Storage.Tests
{
    [Collection("library")]
    public class TrashSafeTests
    {
        /// <summary>
        /// Trash from all photos (no parent) takes the pictures out of their album and event: emptying
        /// the trash removes them, and a restored one goes into a new event only.
        /// </summary>
        [Fact]
        public void Trash_from_all_photos_cuts_the_album_and_event_links()
        {
            var db = TestLibrary.CreateNew();
            var ex = db.Executor;
            var gone = TestPictures.Add(db, "gone.jpg", new DateTime(2020, 1, 1));
            var back = TestPictures.Add(db, "back.jpg", new DateTime(2020, 1, 2));
            // The same list of two pictures goes into the album, the event and the trash.
            var both = new List<PictureFile> { gone, back };
            var album = db.ExecCommand(new Album_CreateNewInFolder(ex.RootFolder, "A"));
            var trip = db.ExecCommand(new Event_CreateNew("Trip"));
            // The event joins the default set before any pictures are attached to it.
            db.ExecCommand(new Event_AddToDefaultSet(trip));
            db.ExecCommand(new PictureFileParent_AddPictureFiles(album, both));
            db.ExecCommand(new PictureFileParent_AddPictureFiles(trip, both));

            db.ExecCommand(new DbPhysical_MoveToTrashMultipleFiles(both, null));
            // Only back is restored; the bulk delete then empties the trash, which takes gone away
            // for good.
            db.ExecCommand(new Trash_RestoreMultipleObject(ex.Trash_GetAllTrashObjects().Where(t => t.DeletedObjectID == back.ObjID).ToList()));
            db.ExecCommand(new Trash_BulkDelete(ex.Trash_GetAllTrashObjects().ToList()));

            Assert.False(ex.IsPictureFileExists(gone.ObjID));
            Assert.Equal(new[] { back }, ex.GetPictureFiles_NotDeleted());
            Assert.Empty(ex.PictureFileParent_GetPictures(album));
            Assert.Empty(ex.PictureFileParent_GetPictures(trip));
            // NotEqual on ObjID confirms that the single event parent is not the trip the picture
            // left.
            var restored = Assert.IsType<Event>(Assert.Single(ex.PictureFile_GetParents(back)));
            Assert.NotEqual(trip.ObjID, restored.ObjID);
        }

        [Fact]
        public void Trash_DeleteRestoreAndDeleteForever()
        {
            var db = TestLibrary.CreateNew();
            var ex = db.Executor;
            var keep = TestPictures.Add(db, "keep.jpg", new DateTime(2020, 1, 1));
            var gone = TestPictures.Add(db, "gone.jpg", new DateTime(2020, 1, 2));
            var album = db.ExecCommand(new Album_CreateNewInFolder(ex.RootFolder, "A"));
            // Both pictures go into the album, so keep shows what a removal leaves untouched.
            db.ExecCommand(new PictureFileParent_AddPictureFiles(album, new List<PictureFile> { keep, gone }));

            // Trashing with the album as parent ties the trash record to that album.
            db.ExecCommand(new DbPhysical_MoveToTrashMultipleFiles(new List<PictureFile> { gone }, album));

            // IsRemoved is read from the same object that was trashed.
            Assert.True(gone.IsRemoved);
            Assert.DoesNotContain(gone, ex.GetPictureFiles_NotDeleted());
            Assert.Equal(new[] { keep }, ex.PictureFileParent_GetPictures(album));
            var trash = ex.Trash_GetAllTrashObjects().Single(t => t.DeletedObjectID == gone.ObjID);

            // Restoring is expected to put gone back into the album it was trashed from.
            db.ExecCommand(new Trash_RestoreObject(trash));

            Assert.False(gone.IsRemoved);
            Assert.Contains(gone, ex.PictureFileParent_GetPictures(album));

            db.ExecCommand(new DbPhysical_MoveToTrashMultipleFiles(new List<PictureFile> { gone }, album));
            // Single expects the earlier record to have gone with the restore, so only the new
            // record is deleted forever.
            db.ExecCommand(new Trash_DeleteObjectForever(ex.Trash_GetAllTrashObjects().Single()));

            Assert.False(ex.IsPictureFileExists(gone.ObjID));
            Assert.Empty(ex.Trash_GetAllTrashObjects());
            Assert.True(ex.IsPictureFileExists(keep.ObjID));
        }

        [Fact]
        public void Safe_HidesItsPicturesWhileClosed()
        {
            var db = TestLibrary.CreateNew();
            var ex = db.Executor;
            var secret = TestPictures.Add(db, "secret.jpg", new DateTime(2020, 1, 1));
            var open = TestPictures.Add(db, "open.jpg", new DateTime(2020, 1, 2));

            var safe = db.ExecCommand(new Safe_Add("Private", "pw1"));
            // Here the safe holds the picture itself; the next test puts an album in a safe
            // instead.
            db.ExecCommand(new Safe_AddItems(safe, new List<DbPhysical> { secret }));
            db.ExecCommand(new Safe_CloseSafeBySafe(safe));

            // While the safe is closed, its picture is missing from the unprotected files and
            // other pictures stay.
            Assert.DoesNotContain(secret, ex.FilesWithOutProtected());
            Assert.Contains(open, ex.FilesWithOutProtected());

            db.ExecCommand(new Safe_OpenSafeBySafe(safe));
            Assert.Contains(secret, ex.FilesWithOutProtected());

            // The password is changed while the safe is open.
            db.ExecCommand(new Safe_ChangePassword(safe, "pw2"));
            Assert.Equal("pw2", safe.Pass);

            // An open safe is closed again when the library is opened anew.
            db.sSaveDB();
            var again = TestLibrary.Reopen();
            // The safe is looked up again by ObjID because the object from before the reopen is
            // stale.
            var reloaded = again.Executor.Safes.Single(s => s.ObjID == safe.ObjID);
            Assert.False(reloaded.IsOpened());
            Assert.DoesNotContain(again.Executor.FilesWithOutProtected(), p => p.ObjID == secret.ObjID);

            // A wrong password opens nothing; the right one opens the safe.
            again.Executor.Safes_ProcessTag("pw1");
            Assert.False(reloaded.IsOpened());
            again.Executor.Safes_ProcessTag("pw2");
            Assert.True(reloaded.IsOpened());
        }

        [Fact]
        public void ClosedSafe_HidesThePicturesOfAnAlbumItHolds()
        {
            var db = TestLibrary.CreateNew();
            var ex = db.Executor;
            var secret = TestPictures.Add(db, "secret.jpg", new DateTime(2020, 1, 1));
            var open = TestPictures.Add(db, "open.jpg", new DateTime(2020, 1, 2));
            var album = db.ExecCommand(new Album_CreateNewInFolder(ex.RootFolder, "Private"));
            db.ExecCommand(new PictureFileParent_AddPictureFiles(album, new List<PictureFile> { secret }));
            var safe = db.ExecCommand(new Safe_Add("Vault", "pw"));
            // The safe holds the album, not the picture, so hiding has to reach through the album
            // to its pictures.
            db.ExecCommand(new Safe_AddItems(safe, new List<DbPhysical> { album }));

            db.ExecCommand(new Safe_CloseSafeBySafe(safe));

            // Exactly open.jpg remains once the safe closes.
            Assert.Equal(new[] { open }, ex.FilesWithOutProtected());
        }

        [Fact]
        public void BuiltInAlbums_HoldOrdinaryPictures_AndLeaveOutThoseOfAClosedSafe()
        {
            var db = TestLibrary.CreateNew();
            var ex = db.Executor;
            var secret = TestPictures.Add(db, "secret.jpg", new DateTime(2020, 1, 1));
            var open = TestPictures.Add(db, "open.jpg", new DateTime(2020, 1, 2));
            // Both pictures are flagged as screenshots directly on the objects, so only the safe
            // can keep secret out of the album.
            secret.IsScreenshot = open.IsScreenshot = true;
            var safe = db.ExecCommand(new Safe_Add("Vault", "pw"));
            db.ExecCommand(new Safe_AddItems(safe, new List<DbPhysical> { secret }));

            db.ExecCommand(new Safe_CloseSafeBySafe(safe));

            // The built-in screenshots album is expected to show only the picture outside the
            // closed safe.
            Assert.Equal(new[] { open }, ex.Builtin_Screenshots());
        }
    }
}
