using System;
using System.Collections.Generic;
using System.Linq;
using GraphicProcessor;
using uStorage.Command;
using uStorage.Data;
using Xunit;

namespace Storage.Tests
{
    /// <summary>Faults found by running the library's jobs (issue 14), each through the commands the program uses.</summary>
    [Collection("library")]
    public class LibraryFaultTests
    {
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
            TestPictures.Add(db, "gps.jpg", new DateTime(2020, 1, 1), gps: Gps(10, 20));
            var named = TestPictures.Add(db, "rome.jpg", new DateTime(2020, 1, 2), iptc: new MetaData_IPTC { City = "Rome", Country = "Italy" });

            var suggestions = ex.Search_Suggestions("rom");

            Assert.Contains(suggestions, s => s.Name == "Rome");
            Assert.Equal(new[] { "Rome" }, ex.Geo_GetLocationsExact("Rome").Select(l => l.City));
        }

        [Fact]
        public void Search_LeavesOutTrashedPictures()
        {
            var db = TestLibrary.CreateNew();
            var ex = db.Executor;
            var kept = TestPictures.Add(db, "beach1.jpg", new DateTime(2020, 6, 1), new[] { "beach" });
            var trashed = TestPictures.Add(db, "beach2.jpg", new DateTime(2020, 6, 2), new[] { "beach" });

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
            Assert.Equal(1, ex.Trash_Count());

            db.ExecCommand(new Trash_BulkDelete(ex.Trash_GetAllTrashObjects().ToList()));

            Assert.Equal(0, ex.Trash_Count());
            Assert.False(ex.IsPictureFileExists(gone.ObjID));
        }
    }
}
