/*
 * Checks how named faces become persons and how GPS and IPTC metadata become places. Each test
 * starts a fresh library with TestLibrary.CreateNew and writes pictures with TestPictures.Add,
 * carrying face, GPS or IPTC metadata. Every change then goes through db.ExecCommand, and results
 * are read back through db.Executor. Person.Faces holds face ObjIDs rather than Face objects, so a
 * test resolves a face with ex.Obj before using it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GraphicProcessor;
using uStorage.Command;
using uStorage.Data;
using uStorage.ViewModel;
using Xunit;

namespace Storage.Tests
{
    /// <summary>
    /// The "library" collection runs these tests one after another, because they all share the one
    /// library instance of the process.
    /// </summary>
    [Collection("library")]
    public class FacePlaceTests
    {
        /// <summary>
        /// Every face from this helper has the same box, so only the name tells faces apart; a test
        /// that needs two faces in one picture writes the second by hand.
        /// </summary>
        private static MetaData_Face Face(string name) => new MetaData_Face { X = 0.5f, Y = 0.5f, W = 0.2f, H = 0.2f, Name = name };

        [Fact]
        public void Persons_AreRenamedMergedAndHidden()
        {
            var db = TestLibrary.CreateNew();
            var ex = db.Executor;
            var p1 = TestPictures.Add(db, "anna.jpg", new DateTime(2020, 1, 1), faces: new[] { Face("Anna") });
            var p2 = TestPictures.Add(db, "bob.jpg", new DateTime(2020, 1, 2), faces: new[] { Face("Bob") });
            // Anna and Bob exist as persons only because the pictures carried faces with those
            // names; Single fails the test if there are none or several.
            var anna = ex.Faces_GetPersons().Single(p => p.Name == "Anna");
            var bob = ex.Faces_GetPersons().Single(p => p.Name == "Bob");

            db.ExecCommand(new Faces_RenamePerson(bob, "Robert", false));
            Assert.Equal("Robert", bob.Name);

            // Merging folds Bob's one face into Anna, who already had one, which gives the count
            // of two; Bob must then be gone even from the list that also holds unnamed persons.
            db.ExecCommand(new Faces_PersonMerge(anna, new List<Person> { bob }));
            Assert.Equal(2, anna.Faces.Count);
            Assert.DoesNotContain(ex.Faces_GetPersonsWithUnnamed(), p => p.ObjID == bob.ObjID);

            var model = ex.Faces_PersonGetAllFaces(anna).First();
            // Hiding one face model of the merged person is expected to hide the person as a
            // whole.
            db.ExecCommand(new Face_HideCluster(model));
            Assert.Equal(uStorage.Data.FaceState.Hidden, anna.State);
        }

        [Fact]
        public void PicturesWithGps_GetAPlace_AndAreFoundByIt()
        {
            var db = TestLibrary.CreateNew();
            var ex = db.Executor;
            var gps = new MetaData_GPS { Latitude = new GPSCoordinate { Degrees = 48, Minutes = 51, Seconds = 30 }, Longitude = new GPSCoordinate { Degrees = 2, Minutes = 17, Seconds = 40 }, LatitudeRef = "N", LongitudeRef = "E" };
            var iptc = new MetaData_IPTC { City = "Paris", Country = "France" };
            var there = TestPictures.Add(db, "eiffel.jpg", new DateTime(2020, 1, 1), gps: gps, iptc: iptc);
            var home = TestPictures.Add(db, "home.jpg", new DateTime(2020, 1, 2));

            // Only eiffel.jpg carries GPS, so exactly one place should exist, and its city is the
            // IPTC city of that picture.
            var place = Assert.Single(ex.Geo_GetLocations());
            Assert.Equal("Paris", place.City);
            Assert.Equal(new[] { there }, ex.Geo_GetFiles(place));
            Assert.Contains(there, ex.Geo_GetGPSPhotos());
            Assert.DoesNotContain(home, ex.Geo_GetGPSPhotos());

            // The place keeps its single picture when the library is opened again.
            db.sSaveDB();
            // Reopen drops the loaded library, so objects fetched earlier are stale; the picture
            // is fetched again by ObjID so the comparison uses the object the reopened library
            // hands out.
            db = TestLibrary.Reopen();
            ex = db.Executor;
            place = Assert.Single(ex.Geo_GetLocations());
            there = ex.GetPictureFileByID(there.ObjID);
            Assert.Equal(new[] { there }, ex.Geo_GetFiles(place));

            db.ExecCommand(new Location_Remove(new List<PictureFile> { there }));
            // After Location_Remove the picture is expected to have no place left at all.
            Assert.Empty(ex.Geo_Get(there));
        }

        [Fact]
        public void RenamingAFace_ToAnExistingPersonsName_MovesItToThatPerson()
        {
            var db = TestLibrary.CreateNew();
            var ex = db.Executor;
            TestPictures.Add(db, "anna.jpg", new DateTime(2020, 1, 1), faces: new[] { Face("Anna") });
            TestPictures.Add(db, "bob.jpg", new DateTime(2020, 1, 2), faces: new[] { Face("Bob") });
            var anna = ex.Faces_GetPersons().Single(p => p.Name == "Anna");
            // Bob's only face is reached through his person and resolved from its ObjID; renaming
            // it to an existing name should move it to Anna rather than make a second Anna.
            var face = (Face)ex.Obj(ex.Faces_GetPersons().Single(p => p.Name == "Bob").Faces.Single());

            Assert.True(db.ExecCommand(new PictureFile_RenameFaceToNew(face, "Anna")));

            Assert.Contains(face.ObjID, anna.Faces);
            // A face points at its person by Person.ID, which is a separate value from the ObjID
            // kept in Person.Faces.
            Assert.Equal(anna.ID, face.PersonId);
        }

        [Fact]
        public void ConfirmingASuggestedPerson_MovesTheFaceToThatPerson()
        {
            var db = TestLibrary.CreateNew();
            var ex = db.Executor;
            TestPictures.Add(db, "anna.jpg", new DateTime(2020, 1, 1), faces: new[] { Face("Anna") });
            var bobs = TestPictures.Add(db, "bob.jpg", new DateTime(2020, 1, 2), faces: new[] { Face("Bob") });
            var anna = ex.Faces_GetPersons().Single(p => p.Name == "Anna");
            var bob = ex.Faces_GetPersons().Single(p => p.Name == "Bob");
            var face = (Face)ex.Obj(bob.Faces.Single());

            // The view model is built by hand to stand for a face shown under Bob with Anna as the
            // suggested person; true accepts the suggestion, and the command returns the person
            // the face now belongs to.
            var model = new FaceViewModel(bobs, face) { Person = bob, HypothesisPerson = anna, Hypothesis = true };
            Assert.Same(anna, db.ExecCommand(new Face_SuggestionDecision(model, true)));

            Assert.Contains(face.ObjID, anna.Faces);
            Assert.Equal(anna.ID, face.PersonId);
        }

        [Fact]
        public void RenamingAFace_ToANewName_MovesItToANewPerson()
        {
            var db = TestLibrary.CreateNew();
            var ex = db.Executor;
            // The picture has two faces named Bob at different positions, so Bob still has a face
            // after one of them is renamed.
            TestPictures.Add(db, "bob.jpg", new DateTime(2020, 1, 2), faces: new[] { Face("Bob"), new MetaData_Face { X = 0.1f, Y = 0.1f, W = 0.2f, H = 0.2f, Name = "Bob" } });
            var bob = ex.Faces_GetPersons().Single(p => p.Name == "Bob");
            var face = (Face)ex.Obj(bob.Faces.First());

            // No person is called Carl, so the rename has to create one whose only face is the
            // renamed face.
            Assert.True(db.ExecCommand(new PictureFile_RenameFaceToNew(face, "Carl")));

            var carl = ex.Faces_GetPersons().Single(p => p.Name == "Carl");
            Assert.Equal(new[] { face.ObjID }, carl.Faces);
            Assert.DoesNotContain(face.ObjID, bob.Faces);
        }
    }
}
