/*
 * Adds pictures to a fresh library per test through TestPictures.Add and checks how they are found
 * by ID, path and keyword, and what survives a save and reopen. It also checks how the rating,
 * tagged, favourite and keyword commands change a picture and the searches and special albums
 * built on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using uStorage.Command;
using uStorage.Data;
using Xunit;

namespace Storage.Tests
{
    /// <summary>
    /// The library is one object per process, so these tests join the collection that runs them one
    /// at a time.
    /// </summary>
    [Collection("library")]
    public class PictureTests
    {
        [Fact]
        public void AddedPicture_IsFiledUnderItsPathDateAndKeywords_AndSurvivesReopen()
        {
            var db = TestLibrary.CreateNew();
            var pic = TestPictures.Add(db, "beach.jpg", new DateTime(2023, 7, 14, 10, 0, 0), new[] { "sea" }, "Canon EOS");

            Assert.True(db.Executor.IsPictureFileExists(pic.ObjID));
            // Assert.Same requires the lookup to return the very object Add returned, not an equal
            // copy.
            Assert.Same(pic, db.Executor.GetPictureFileByPath(pic.FullFilePath));
            Assert.Contains(pic, db.Executor.Keywords_GetPictureFileByWords_And(new List<string> { "sea" }, new List<string>()));
            db.sSaveDB();

            // The reopen reads back what was saved just above; the reloaded picture is fetched by
            // ObjID because reopened objects are new instances.
            var again = TestLibrary.Reopen();
            var reloaded = again.Executor.GetPictureFileByID(pic.ObjID);
            // The name is expected without its extension, and CreationTime is expected to equal
            // the time given as EXIF_TimeDigitized.
            Assert.Equal("beach", reloaded.Name);
            Assert.Equal(new DateTime(2023, 7, 14, 10, 0, 0), reloaded.CreationTime);
            Assert.Contains(reloaded, again.Executor.Keywords_GetPictureFileByWords_And(new List<string> { "sea" }, new List<string>()));
        }

        [Fact]
        public void RatingFlagAndFavourite_AreSetThroughCommands()
        {
            var db = TestLibrary.CreateNew();
            var pic = TestPictures.Add(db, "a.jpg", new DateTime(2022, 1, 2));

            // A rating of 9 is passed on purpose; the assertion below expects it to end as 5.
            db.ExecCommand(new PictureFile_SetRating(pic, 9));
            db.ExecCommand(new PictureFile_SetTaggedMultiple(new List<PictureFile> { pic }, true));
            db.ExecCommand(new PictureFile_SetFavoritedMultiple(new List<PictureFile> { pic }, true));

            Assert.Equal(5, pic.MetaDataArray.Rating);
            Assert.True(pic.Tagged);
            Assert.True(pic.Favorite);
            // Setting the flags must also put the picture into the tagged and favourites albums.
            Assert.Contains(pic, db.Executor.GetContentOfTaggedAlbum());
            Assert.Contains(pic, db.Executor.GetContentOfFavouritesAlbum());
        }

        [Fact]
        public void Keywords_AddedThroughCommand_FindThePicture()
        {
            var db = TestLibrary.CreateNew();
            var pic = TestPictures.Add(db, "k.jpg", new DateTime(2021, 5, 5));

            db.ExecCommand(new AddKeywordsToPictureFile(pic, "mountain"));

            Assert.Contains("mountain", pic.MetaDataArray.IPTC_Keywords);
            Assert.Contains(pic, db.Executor.Keywords_GetPictureFileByWords_And(new List<string> { "mountain" }, new List<string>()));

            // After the replace, the list must hold exactly the new word, and a search for the old
            // word must find nothing.
            db.ExecCommand(new ReplaceKeywordsInPictureFile(pic, "mountain", "hill"));
            Assert.Equal(new[] { "hill" }, pic.MetaDataArray.IPTC_Keywords);
            Assert.Empty(db.Executor.Keywords_GetPictureFileByWords_And(new List<string> { "mountain" }, new List<string>()));

            db.ExecCommand(new RemoveKeywordsInPictureFile(pic, "hill"));
            Assert.Empty(pic.MetaDataArray.IPTC_Keywords);
            Assert.Empty(db.Executor.Keywords_GetPictureFileByWords_And(new List<string> { "hill" }, new List<string>()));
        }
    }
}
