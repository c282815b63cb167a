/*
 * Reproduces faults seen while running the library's jobs, each one through the same commands the
 * program issues. Every test builds a fresh library with TestLibrary.CreateNew and adds pictures
 * with TestPictures.Add. It changes state with db.ExecCommand and checks what db.Executor reports.
 * Several tests save with sSaveDB and reopen with TestLibrary.Reopen, so loading is part of what
 * they check. After a reopen, objects are looked up again by ObjID instead of reusing the old
 * references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GraphicProcessor;
using uStorage.Command;
using uCoreServices.TreeView;
using uStorage.Data;
using Xunit;

namespace Storage.Tests
{
    /// <summary>Faults found by running the library's jobs, each through the commands the program uses.</summary>
    [Collection("library")]
    public class LibraryFaultTests
    {
        /// <summary>
        /// Builds coordinates in the northern and eastern hemispheres with the given whole degrees
        /// and fixed minutes of 10 and 20; callers flip the two refs when they need other
        /// hemispheres.
        /// </summary>
        private static MetaData_GPS Gps(int lat, int lon) => new MetaData_GPS
        {
            Latitude = new GPSCoordinate { Degrees = lat, Minutes = 10 }, Longitude = new GPSCoordinate { Degrees = lon, Minutes = 20 },
            LatitudeRef = "N", LongitudeRef = "E"
        };

        [Fact]
        public void SearchSuggestions_NameOnlyPlacesWithAName()
        {
            var db = TestLibrary.CreateNew();
            var ex = db.Executor;
            // This picture has coordinates but no IPTC city, so it gives an unnamed place next to
            // the named one below.
            TestPictures.Add(db, "gps.jpg", new DateTime(2020, 1, 1), gps: Gps(10, 20));
            var named = TestPictures.Add(db, "rome.jpg", new DateTime(2020, 1, 2), iptc: new MetaData_IPTC { City = "Rome", Country = "Italy" });

            // The lower-case prefix is expected to find the capitalised name Rome.
            var suggestions = ex.Search_Suggestions("rom");

            Assert.Contains(suggestions, s => s.Name == "Rome");
            // An exact lookup should return the one named place alone, without the unnamed GPS
            // place.
            Assert.Equal(new[] { "Rome" }, ex.Geo_GetLocationsExact("Rome").Select(l => l.City));
        }

        [Fact]
        public void Search_LeavesOutTrashedPictures()
        {
            var db = TestLibrary.CreateNew();
            var ex = db.Executor;
            var kept = TestPictures.Add(db, "beach1.jpg", new DateTime(2020, 6, 1), new[] { "beach" });
            var trashed = TestPictures.Add(db, "beach2.jpg", new DateTime(2020, 6, 2), new[] { "beach" });

            // A null parent trashes the picture from all photos rather than from one album or
            // event.
            db.ExecCommand(new DbPhysical_MoveToTrashMultipleFiles(new List<PictureFile> { trashed }, null));

            var found = ex.Search("beach");
            Assert.Contains(kept, found);
            Assert.DoesNotContain(trashed, found);
        }

        [Fact]
        public void EmptyingTheTrash_LeavesNoTrashRecords()
        {
            var db = TestLibrary.CreateNew();
            var ex = db.Executor;
            var gone = TestPictures.Add(db, "gone.jpg", new DateTime(2020, 1, 1));
            db.ExecCommand(new DbPhysical_MoveToTrashMultipleFiles(new List<PictureFile> { gone }, null));
            // Trashing one picture makes exactly one trash record.
            Assert.Equal(1, ex.Trash_Count());

            // ToList hands the command a fixed list holding every trash record.
            db.ExecCommand(new Trash_BulkDelete(ex.Trash_GetAllTrashObjects().ToList()));

            Assert.Equal(0, ex.Trash_Count());
            // Emptying the trash must remove the picture record as well as its trash record.
            Assert.False(ex.IsPictureFileExists(gone.ObjID));
        }

        [Fact]
        public void TrashItems_HandedOutAsThumbs_AreLinkedToTheirLibrary()
        {
            var db = TestLibrary.CreateNew();
            var gone = TestPictures.Add(db, "gone.jpg", new DateTime(2020, 1, 1));
            db.ExecCommand(new DbPhysical_MoveToTrashMultipleFiles(new List<PictureFile> { gone }, null));
            db.sSaveDB();
            // The trash record is read after a reopen, so it comes from loading rather than from
            // the command that made it.
            var ex = TestLibrary.Reopen().Executor;

            var item = Assert.IsType<TrashObject>(Assert.Single(ex.GetDeletedItem()));

            // The item must point at the executor of the reopened library.
            Assert.Same(ex, item.Executor);
            Assert.Equal(gone.GetName(), item.GetName());
        }

        [Fact]
        public void OpeningAnOlderLibrary_RecountsTheRatingOfAlbumPictures()
        {
            var db = TestLibrary.CreateNew();
            var ex = db.Executor;
            // A rating of 5 gives the picture a score for the recount to work out after reopening.
            var inAlbum = TestPictures.Add(db, "best.jpg", new DateTime(2020, 1, 1), rating: 5);
            var album = db.ExecCommand(new Album_CreateNewInFolder(ex.RootFolder, "Best"));
            db.ExecCommand(new PictureFileParent_AddPictureFiles(album, new List<PictureFile> { inAlbum }));
            // SchemaAge is lowered on the shared instance before sSaveDB, so the lowered value is
            // in place when the library is saved and opened again.
            uStorage.DB.Instance.SchemaAge = 37;
            db.sSaveDB();

            ex = TestLibrary.Reopen().Executor;

            var rated = ex.GetPictureFileByID(inAlbum.ObjID);
            // The test expects CacheState 1 and a cached score equal to the live Score.
            Assert.Equal(1, rated.CacheState);
            double recounted = rated.ScoreCached;
            // A precision of 6 compares to six decimal places, so a tiny rounding difference in
            // the cached value still passes.
            Assert.Equal(rated.Score, recounted, 6);
        }
        [Fact]
        public void NamedFacesFromMetadata_JoinThePersonOfThatName_WhosePageShowsThem()
        {
            var db = TestLibrary.CreateNew();
            var ex = db.Executor;
            // This is a local function rather than one shared value, so each picture gets its own
            // MetaData_Face object.
            MetaData_Face Alice() => new MetaData_Face { X = 0.4f, Y = 0.4f, W = 0.2f, H = 0.2f, Name = "Alice" };
            var p1 = TestPictures.Add(db, "alice1.jpg", new DateTime(2020, 1, 1), faces: new[] { Alice() });
            var p2 = TestPictures.Add(db, "alice2.jpg", new DateTime(2020, 1, 2), faces: new[] { Alice() });

            // Two faces with the same name must join one person, not make one person per picture.
            var alice = Assert.Single(ex.Faces_GetPersons());

            Assert.Equal("Alice", alice.Name);
            // Both sides are ordered by ObjID because the test does not rely on the order in which
            // the lookup returns its values.
            Assert.Equal(new[] { p1, p2 }.OrderBy(p => p.ObjID), ex.Faces_Cluster_GetFiles(alice).Values.OrderBy(p => p.ObjID));
        }
        [Fact]
        public void EventLabel_WorksOutTheEventsStartAndEnd()
        {
            var db = TestLibrary.CreateNew();
            var ex = db.Executor;
            var early = TestPictures.Add(db, "early.jpg", new DateTime(2020, 5, 1));
            var late = TestPictures.Add(db, "late.jpg", new DateTime(2020, 5, 9));
            var trip = db.ExecCommand(new Event_CreateNew("Trip"));
            db.ExecCommand(new Event_AddToDefaultSet(trip));
            // The later picture is attached first, so the start and end cannot simply follow the
            // order of attaching.
            db.ExecCommand(new PictureFileParent_AttachPictureFile(trip, late));
            db.ExecCommand(new PictureFileParent_AttachPictureFile(trip, early));

            // GetLabels is called for its effect on the event's dates; its result is not used.
            ex.GetLabels(trip, uCoreServices.Enumerations.ThumbState.Loaded);

            // Only the date part is compared, so any time of day stored in DtStart and DtEnd does
            // not matter.
            Assert.Equal(new DateTime(2020, 5, 1), trip.DtStart.Date);
            Assert.Equal(new DateTime(2020, 5, 9), trip.DtEnd.Date);
        }
        [Fact]
        public void LiveAlbum_HoldsThePicturesUnderItsPath_AlsoAfterAnImport()
        {
            var db = TestLibrary.CreateNew();
            var ex = db.Executor;
            // TestPictures.Add creates only the photos folder, so the trip subfolder is created
            // here before the name "trip/1.jpg" writes into it.
            string trip = System.IO.Path.Combine(AppSettings.AppSetting.RootPath, "photos", "trip");
            System.IO.Directory.CreateDirectory(trip);
            var before = TestPictures.Add(db, "trip/1.jpg", new DateTime(2020, 7, 1));
            var elsewhere = TestPictures.Add(db, "home.jpg", new DateTime(2020, 7, 2));
            var live = db.ExecCommand(new LiveAlbum_CreateNew("Trip"));

            // The only condition is the folder path, so membership depends on where a picture lies
            // on disk.
            db.ExecCommand(new LiveAlbum_SetConditions(live, new List<LiveAlbumCondition> { new LiveAlbumCondition { Path = trip } }));
            Assert.Equal(new[] { before }, ex.PictureFileParent_FilesWithOutProtected(live));

            // This picture arrives after the conditions were set, and the album is expected to
            // take it without the conditions being set again.
            var imported = TestPictures.Add(db, "trip/2.jpg", new DateTime(2020, 7, 3));
            Assert.Equal(new[] { before, imported }.OrderBy(p => p.ObjID), ex.PictureFileParent_FilesWithOutProtected(live).OrderBy(p => p.ObjID));
            Assert.DoesNotContain(elsewhere, ex.PictureFileParent_FilesWithOutProtected(live));
        }
        [Fact]
        public void LiveAlbumSavedWithNoConditions_StillTakesImportsAfterReopening()
        {
            var db = TestLibrary.CreateNew();
            var live = db.ExecCommand(new LiveAlbum_CreateNew("Empty"));
            // An empty condition list is saved and loaded back; after reopening, an import must
            // still succeed.
            db.ExecCommand(new LiveAlbum_SetConditions(live, new List<LiveAlbumCondition>()));
            db.sSaveDB();
            db = TestLibrary.Reopen();

            var imported = TestPictures.Add(db, "new.jpg", new DateTime(2020, 8, 1));

            Assert.True(db.Executor.IsPictureFileExists(imported.ObjID));
        }

        [Fact]
        public void GpsTaggedAlbum_HoldsPicturesOfTheSouthernAndWesternHemispheres()
        {
            var db = TestLibrary.CreateNew();
            var south = Gps(33, 70);
            // Flipping the refs moves the point into the southern and western hemispheres, while
            // the degrees stay positive.
            south.LatitudeRef = "S";
            south.LongitudeRef = "W";
            var santiago = TestPictures.Add(db, "santiago.jpg", new DateTime(2020, 1, 1), gps: south);

            // The GPS-tagged album is expected to hold exactly this picture.
            Assert.Equal(new[] { santiago }, db.Executor.GetContentOfGPSTaggedAlbum());
        }

        [Fact]
        public void RecountedPictureInfo_CountsEachKindOfFile()
        {
            var db = TestLibrary.CreateNew();
            var ex = db.Executor;
            TestPictures.Add(db, "a.jpg", new DateTime(2020, 1, 1));
            // b.png and c.mp4 get their own content instead of the default header written for
            // a.jpg.
            TestPictures.Add(db, "b.png", new DateTime(2020, 1, 2), content: new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            TestPictures.Add(db, "c.mp4", new DateTime(2020, 1, 3), content: new byte[] { 0, 0, 0, 0x18, (byte)'f', (byte)'t', (byte)'y', (byte)'p', (byte)'m', (byte)'p', (byte)'4', (byte)'2' });

            // MediaTypesCache is read only after RecountPictures has run.
            ex.RecountPictures();

            var cache = ex.MediaTypesCache;
            // The expected array pairs with the keys in order: three own pictures, two pictures,
            // and one each of videos, movies, JPEGs and PNGs.
            Assert.Equal(new[] { 3, 2, 1, 1, 1, 1 }, new[] { cache[CollectionType.OwnPictures], cache[CollectionType.Pictures], cache[CollectionType.Videos],
                cache[CollectionType.Movies], cache[CollectionType.Jpegs], cache[CollectionType.Pngs] });
        }

        [Fact]
        public void UpgradingALibraryOlderThanSchema33_KeepsItsRootFolder()
        {
            var db = TestLibrary.CreateNew();
            var album = db.ExecCommand(new Album_CreateNewInFolder(db.Executor.RootFolder, "Kept"));
            // 32 is one below the schema number given in the test's name.
            uStorage.DB.Instance.SchemaAge = 32;
            db.sSaveDB();

            var ex = TestLibrary.Reopen().Executor;

            // The album made before saving must still hang under the root folder after the
            // upgrade.
            Assert.Contains(ex.Folder_AlbumsAll(ex.RootFolder), a => a.ObjID == album.ObjID);
        }

        [Fact]
        public void UpgradingALibraryOlderThanSchema18_KeepsThePathsOfItsPictures()
        {
            var db = TestLibrary.CreateNew();
            var trashed = TestPictures.Add(db, "gone.jpg", new DateTime(2020, 1, 1));
            // The picture is trashed before saving, so the path lookup below concerns a trashed
            // picture.
            db.ExecCommand(new DbPhysical_MoveToTrashMultipleFiles(new List<PictureFile> { trashed }, null));
            uStorage.DB.Instance.SchemaAge = 17;
            db.sSaveDB();

            var ex = TestLibrary.Reopen().Executor;

            // The null-conditional turns a failed lookup into an unequal value, so the test fails
            // on the assertion rather than on a null reference.
            Assert.Equal(trashed.ObjID, ex.GetPictureFileByPath(trashed.FullFilePath)?.ObjID);
        }
    }
}
