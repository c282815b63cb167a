using System;
using System.Collections.Generic;
using System.Linq;
using uStorage.Command;
using uStorage.Data;
using Xunit;

namespace Storage.Tests
{
    [Collection("library")]
    public class TrashFromAllPhotosTests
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
            var both = new List<PictureFile> { gone, back };
            var album = db.ExecCommand(new Album_CreateNewInFolder(ex.RootFolder, "A"));
            var trip = db.ExecCommand(new Event_CreateNew("Trip"));
            db.ExecCommand(new Event_AddToDefaultSet(trip));
            db.ExecCommand(new PictureFileParent_AddPictureFiles(album, both));
            db.ExecCommand(new PictureFileParent_AddPictureFiles(trip, both));

            db.ExecCommand(new DbPhysical_MoveToTrashMultipleFiles(both, null));
            db.ExecCommand(new Trash_RestoreMultipleObject(ex.Trash_GetAllTrashObjects().Where(t => t.DeletedObjectID == back.ObjID).ToList()));
            db.ExecCommand(new Trash_BulkDelete(ex.Trash_GetAllTrashObjects().ToList()));

            Assert.False(ex.IsPictureFileExists(gone.ObjID));
            Assert.Equal(new[] { back }, ex.GetPictureFiles_NotDeleted());
            Assert.Empty(ex.PictureFileParent_GetPictures(album));
            Assert.Empty(ex.PictureFileParent_GetPictures(trip));
            var restored = Assert.IsType<Event>(Assert.Single(ex.PictureFile_GetParents(back)));
            Assert.NotEqual(trip.ObjID, restored.ObjID);
        }
    }
}
