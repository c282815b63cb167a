/*
 * Puts three pictures in a fresh library, takes the first out with the delete-from-library
 * command, and deletes the second one's file from disk. It then runs the forget-missing command
 * and checks that only the third picture remains.
 */
using System;
using System.Collections.Generic;
using System.IO;
using uStorage.Command;
using uStorage.Data;
using Xunit;

namespace Storage.Tests
{
    /// <summary>Manage library's Clear and Forget-missing take the pictures out of the library.</summary>
    [Collection("library")]
    public class RemoveFromLibraryTests
    {
        [Fact]
        public void DeletedAndMissingPictures_LeaveTheLibrary()
        {
            var db = TestLibrary.CreateNew();
            var cleared = TestPictures.Add(db, "a.jpg", new DateTime(2021, 3, 1));
            var missing = TestPictures.Add(db, "b.jpg", new DateTime(2021, 3, 2));
            var kept = TestPictures.Add(db, "c.jpg", new DateTime(2021, 3, 3));

            db.ExecCommand(new PictureFile_DeleteFromDB(new List<PictureFile> { cleared }));
            File.Delete(missing.FullFilePath);
            var forget = new PictureFile_DeleteNotExisting();
            db.ExecCommand(forget);

            // The count is 1: the first picture is already out of the library and the third one's
            // file still exists, so only the second is forgotten.
            Assert.Equal(1, forget.GetReturnValue());
            Assert.False(db.Executor.IsPictureFileExists(cleared.ObjID));
            Assert.False(db.Executor.IsPictureFileExists(missing.ObjID));
            Assert.Equal(new[] { kept }, db.Executor.GetAllFiles());
        }
    }
}
