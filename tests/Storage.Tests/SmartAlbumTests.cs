/*
 * Checks smart-album filtering on a fresh test library. Each library test adds pictures with
 * dates, keywords, ratings or named faces, creates a smart album by command, sets its conditions,
 * and compares the pictures the executor returns with the expected ones. Changes go through
 * db.ExecCommand and reads through db.Executor. One test checks value equality with no library at
 * all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GraphicProcessor;
using uStorage.Command;
using uStorage.Data;
using uStorage.Data.SmartAlbumValues;
using Xunit;

namespace Storage.Tests
{
    /// <summary>
    /// xUnit runs test classes that share a named collection one after another, not in parallel.
    /// </summary>
    [Collection("library")]
    public class SmartAlbumTests
    {
        [Fact]
        public void SmartAlbum_MatchesAllOrAnyOfItsConditions()
        {
            var db = TestLibrary.CreateNew();
            var ex = db.Executor;
            // Only this picture has both the sea keyword and a rating above 3. The fourth picture
            // matches neither condition, so it is the one picture still left out once matching is
            // loosened.
            var seaGood = TestPictures.Add(db, "1.jpg", new DateTime(2020, 1, 1), new[] { "sea" }, rating: 5);
            var seaPoor = TestPictures.Add(db, "2.jpg", new DateTime(2020, 1, 2), new[] { "sea" }, rating: 1);
            var hillGood = TestPictures.Add(db, "3.jpg", new DateTime(2020, 1, 3), new[] { "hill" }, rating: 4);
            TestPictures.Add(db, "4.jpg", new DateTime(2020, 1, 4), new[] { "hill" }, rating: 2);

            var smart = db.ExecCommand(new SmartAlbum_CreateDefault("Best of the sea"));
            db.ExecCommand(new SmartAlbum_SetConditions(smart, new List<SmartAlbumCondition>
            {
                new SmartAlbumCondition { attribute = SAAttribute.Keyword, operation = SAOperation.Is, argument1 = new BaseValue { Value = "sea" } },
                new SmartAlbumCondition { attribute = SAAttribute.Rating, operation = SAOperation.GreaterThan, argument1 = new RatingValue { Value = "3" } },
            }));

            // Every condition must hold here, so the result is seaGood alone, compared as an
            // ordered sequence.
            Assert.Equal(new[] { seaGood }, ex.SmartAlbum_GetPictures(smart));

            // Passing false switches to any-condition matching: seaPoor passes on its keyword and
            // hillGood on its rating of 4 > 3.
            db.ExecCommand(new SmartAlbum_SetMaching(smart, false));

            // Both sides are sorted by ObjID, so the check does not depend on the order in which
            // the album returns pictures.
            Assert.Equal(new[] { seaGood, seaPoor, hillGood }.OrderBy(p => p.ObjID), ex.SmartAlbum_GetPictures(smart).OrderBy(p => p.ObjID));
            Assert.Contains(smart, ex.Folder_AlbumsAll(ex.RootFolder));
        }

        [Fact]
        public void RangeAndDistanceValues_AreEqualOnlyWithTheSameFields()
        {
            var march = new DateRangeValue { date_from = new DateTime(2020, 3, 1), date_to = new DateTime(2020, 3, 31) };
            var near = new DistanceMeasureValue { Value = 5, Measure = DistanceMeasure.Kilometers };

            Assert.True(march.IsEqual(new DateRangeValue { date_from = new DateTime(2020, 3, 1), date_to = new DateTime(2020, 3, 31) }));
            // The same days a year later must not compare equal.
            Assert.False(march.IsEqual(new DateRangeValue { date_from = new DateTime(2021, 3, 1), date_to = new DateTime(2021, 3, 31) }));
            // A plain BaseValue is never equal to a date range.
            Assert.False(march.IsEqual(new BaseValue()));
            Assert.False(near.IsEqual(new DistanceMeasureValue { Value = 50, Measure = DistanceMeasure.Miles }));
        }

        [Fact]
        public void KeywordDoesNotContain_LeavesOutAPictureWithAnyMatchingKeyword()
        {
            var db = TestLibrary.CreateNew();
            // The sunset keyword does not match, yet the sea keyword alone must exclude this
            // picture.
            TestPictures.Add(db, "1.jpg", new DateTime(2020, 1, 1), new[] { "sea", "sunset" });
            var hill = TestPictures.Add(db, "2.jpg", new DateTime(2020, 1, 2), new[] { "hill" });

            var smart = db.ExecCommand(new SmartAlbum_CreateDefault("No sea"));
            db.ExecCommand(new SmartAlbum_SetConditions(smart, new List<SmartAlbumCondition>
            {
                new SmartAlbumCondition { attribute = SAAttribute.Keyword, operation = SAOperation.DoesNotContain, argument1 = new BaseValue { Value = "sea" } },
            }));

            Assert.Equal(new[] { hill }, db.Executor.SmartAlbum_GetPictures(smart));
        }

        [Fact]
        public void FaceDoesNotContain_HoldsThePicturesOfTheOtherPersons()
        {
            var db = TestLibrary.CreateNew();
            TestPictures.Add(db, "anna.jpg", new DateTime(2020, 1, 1), faces: new[] { new MetaData_Face { X = 0.5f, Y = 0.5f, W = 0.2f, H = 0.2f, Name = "Anna" } });
            var bob = TestPictures.Add(db, "bob.jpg", new DateTime(2020, 1, 2), faces: new[] { new MetaData_Face { X = 0.5f, Y = 0.5f, W = 0.2f, H = 0.2f, Name = "Bob" } });

            var smart = db.ExecCommand(new SmartAlbum_CreateDefault("Not Anna"));
            db.ExecCommand(new SmartAlbum_SetConditions(smart, new List<SmartAlbumCondition>
            {
                new SmartAlbumCondition { attribute = SAAttribute.Face, operation = SAOperation.DoesNotContain, argument1 = new BaseValue { Value = "ann" } },
            }));

            // The argument "ann" is lower case and shorter than "Anna", so this result needs
            // case-insensitive substring matching against face names.
            Assert.Equal(new[] { bob }, db.Executor.SmartAlbum_GetPictures(smart));
        }

        [Fact]
        public void AnyText_PassesOverAPersonWithoutAName()
        {
            var db = TestLibrary.CreateNew();
            var bob = TestPictures.Add(db, "1.jpg", new DateTime(2020, 1, 1), faces: new[] { new MetaData_Face { X = 0.5f, Y = 0.5f, W = 0.2f, H = 0.2f, Name = "Bob" } });
            var unnamed = TestPictures.Add(db, "2.jpg", new DateTime(2020, 1, 2), faces: new[] { new MetaData_Face { X = 0.5f, Y = 0.5f, W = 0.2f, H = 0.2f, Name = "Anna" } });
            // A person stored without a name loads with a null one.
            db.Executor.Faces_GetPersons().Single(p => p.Name == "Anna").Name = null;

            var smart = db.ExecCommand(new SmartAlbum_CreateDefault("Bob"));
            db.ExecCommand(new SmartAlbum_SetConditions(smart, new List<SmartAlbumCondition>
            {
                new SmartAlbumCondition { attribute = SAAttribute.AnyText, operation = SAOperation.Contains, argument1 = new BaseValue { Value = "bob" } },
            }));
            // Contains "bob" must select the Bob picture, and the person whose name is null is
            // passed over without failing.
            Assert.Equal(new[] { bob }, db.Executor.SmartAlbum_GetPictures(smart));

            db.ExecCommand(new SmartAlbum_SetConditions(smart, new List<SmartAlbumCondition>
            {
                new SmartAlbumCondition { attribute = SAAttribute.AnyText, operation = SAOperation.DoesNotContain, argument1 = new BaseValue { Value = "bob" } },
            }));
            // Under DoesNotContain the null name counts as not containing "bob", so only the
            // unnamed person's picture remains.
            Assert.Equal(new[] { unnamed }, db.Executor.SmartAlbum_GetPictures(smart));
        }
    }
}
