/*
 * Manages faces and the people they are grouped under: building face records from picture
 * metadata, moving faces between people, renaming and merging people, and pruning faces. Every
 * move goes through Face_MoveFaceToPerson, which takes the face from any other person, adds it to
 * the destination and keeps the picture's metadata face entry (FaceObjectId and Name) in step with
 * that person. GroupPeopleByTheirHues follows most changes: it drops people left with no faces and
 * refreshes the covers of the rest. State shared by all methods is the library index (Persons,
 * Faces, PictureFiles) and each PictureFile's MetaDataArray.Faces list.
 */
using uStorage.ViewModel;
using uStorage.Data;
using uStorage.Data.Albums;
using System.Linq;
using GraphicProcessor;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Drawing;

namespace uStorage
{
    public partial class InstanceExecutor
    {
        /// <summary>
        /// Picks one representative face: lowest DB_FaceState first, then the larger face by
        /// max(Width, Height), then the smallest W (H if W is null, 1 if both are), then the
        /// highest RecognitionConfidence, then the lowest FaceType. Returns null when the person
        /// has no faces.
        /// </summary>
        internal FaceViewModel ExtremizePersonFaceInternal(Person model)
        {
            return Faces_PersonGetAllFaces(model, false).OrderBy(x => x.DB_FaceState)
                .ThenByDescending(y => Math.Max(y.Width, y.Height))
                .ThenBy(y => y.W?? y.H ?? 1)
                .ThenByDescending(z => z.RecognitionConfidence)
                .ThenBy(z => z.FaceType)
                .FirstOrDefault<FaceViewModel>();
        }

        /// <summary>
        /// Attaches the face to the existing person with exactly this name, or to a new person when
        /// none has it, then writes the name into the file's metadata entry. Returns false with
        /// nothing changed when the named person has a different FaceType.
        /// </summary>
        public bool Faces_RenameFaceToNew(Face face, string newName)
        {
            Person facePerson;
            Face_GetClusterAndPerson(face, out facePerson);

            //ищем кому будем прицеплять

            var person = _library.Index.Persons.Values.FirstOrDefault(p => p.Name == newName);

            // Face_CreatePerson makes a person seeded with this face and moves the face into it,
            // away from its old person.
            if (person == null)
            {
                // нет никого до этого
                Face_CreatePerson(face, newName, out Person newPerson); 
            }
            else
            {
                // This check comes before any move, so a type mismatch leaves the face where it
                // was.
                if (person.FaceType != face.FaceType)
                    return false;
                Face_MoveFaceToPerson(person, face, (PictureFile)Obj(face.FileId));
            }
            
            var fileStorage = (PictureFile)Obj(face.FileId);
            var toEdit = fileStorage.MetaDataArray.Faces.FirstOrDefault(o => o.FaceObjectId == face.ID);
            if (toEdit != null)
            {
                toEdit.Name = newName;
            }

            // Drops the face's old person if the move left it empty and refreshes the remaining
            // covers.
            GroupPeopleByTheirHues();

            return true;
        }

        /// <summary>
        /// Writes the name into the metadata entry of each of the person's faces. The default null
        /// clears the names. Each face id is cast to Face and its FileId to PictureFile.
        /// </summary>
        private void Faces_RenamePerson_MetadataFaces(Person person, string name = null)
        {
            foreach (int faceId in person.Faces)
            {
                var face = (Face)Obj(faceId);

                var fileStorage = (PictureFile)Obj(face.FileId);

                var file = fileStorage.MetaDataArray.Faces.FirstOrDefault(x => x.FaceObjectId == faceId);

                if (file != null)
                {
                    file.Name = name;
                }
            }
        }

        /// <summary>
        /// Returns (merged, typeMismatch). If the name is unused or is already this person's, the
        /// person is renamed: (false, false). If a person of another FaceType owns the name:
        /// (false, true), with nothing changed. If allowMerge is false: throws. Otherwise every
        /// face moves to the owner of the name: (true, false). The face list is copied before the
        /// merge because each move removes the face from it.
        /// </summary>
        public Tuple<bool, bool> Faces_RenamePerson(Person person, string newName, bool allowMerge = true)
        {
            // Names are compared with ==, so the match is exact and case-sensitive.
            var targetPerson = _library.Index.Persons.Values.FirstOrDefault(o => o.Name == newName);
            if (targetPerson == null || targetPerson == person)
            {
                person.Name = newName;
                Faces_RenamePerson_MetadataFaces(person, newName);
                return Tuple.Create(false, false);
            }

            if (person.FaceType != targetPerson.FaceType)
                return Tuple.Create(false, true);

            if (!allowMerge)
                throw new InvalidOperationException("q5");    // переименование в существующую группу не разрешено

            // надо объединять группы
            person.Faces.ToList().ForEach(f => Face_MoveFaceToPerson(targetPerson, (Face)Obj(f), (PictureFile)Obj(((Face)Obj(f)).FileId)));
            Faces_RenamePerson_MetadataFaces(person);
            // Names every face the target now holds, moved ones included.
            Faces_RenamePerson_MetadataFaces(targetPerson, newName);

            // Re-picks the target's cover now that it holds the merged faces.
            Faces_PersonEnsureCover(targetPerson);

            // Removes the source person, whose face list the merge emptied.
            GroupPeopleByTheirHues();

            return Tuple.Create(true, false);
        }

        /// <summary>
        /// Removes every person with zero faces first, then ensures a cover for each person that
        /// still has faces. Callers run it after moves so that emptied people do not linger.
        /// </summary>
        internal void GroupPeopleByTheirHues()
        {
            _library.Index.Persons.Values.Where(p => p.Faces.Count == 0).ForEach(RemovePersonWithoutFaces);
            _library.Index.Persons.Values.Where(p => p.Faces.Count > 0).ForEach(EnsurePersonCover);
        }

        /// <summary>
        /// Case-sensitive substring match on Name, sorted by name. An empty query matches every
        /// person.
        /// </summary>
        public List<Person> GetPeople(string query)
        {
            return _library.Index.Persons.Values.Where(p => p.Name.Contains(query))
                                .OrderBy(p => p.Name).ToList();

        }


        /// <summary>
        /// Builds a Face from a metadata entry and links the two both ways: the entry gets the
        /// face's id and the face gets the file's id. The face id is added to file.Faces. The entry
        /// is added to the file's metadata unless one with the same Id is already there. No person
        /// is assigned.
        /// </summary>
        private Face CreateFaceInternalMetadataManipulation(MetaData_Face f, PictureFile file)
        {
            Face face = Fabric.ConstructFace();
            face.H = f.H;
            face.W = f.W;
            face.X = f.X;
            face.Y = f.Y;
            face.Origin = f.Origin;
            // Read from the picture, not scored by a recognizer: how sure its person is stays unknown.
            face.UnknownConfidence = true;
            f.FaceObjectId = face.ID;
            face.FaceType = f.FaceType;
            

            face.iOSFaceId = f.iOSFaceId;
            face.FileId = file.ID;
            // A file with no metadata face list gets an empty one, so the Any and Add below can
            // run.
            if (file.MetaDataArray.Faces == null)
                file.MetaDataArray.Faces = new List<MetaData_Face>();

            // Deduplicates by metadata Id, so building a face for an entry already in the list
            // does not add it twice.
            if (!file.MetaDataArray.Faces.Any(o => o.Id == f.Id))
            {
                file.MetaDataArray.Faces.Add(f);
            }
            file.Faces.Add(face.ID);

            return face;
        }

        /// <summary>
        /// CreateFaceInternalMetadataManipulation has already set f.FaceObjectId to the new face's
        /// id, so the new person is constructed with that face and with the entry's name.
        /// </summary>
        public void Face_CreatePerson(MetaData_Face f, PictureFile file, out Person person, out Face face)
        {
            face = CreateFaceInternalMetadataManipulation(f, file);

            face.DnnRecognized = true;
            person = Fabric.ConstructPerson(f.FaceObjectId, f?.Name ?? string.Empty);
        }


        /// <summary>
        /// Builds a person from this face's id and the given name, then runs the usual move. The
        /// move takes the face from its previous person and sets the metadata name.
        /// </summary>
        public void Face_CreatePerson(Face face, string name, out Person person)
        {
            face.PersonId = 0;
            person = Fabric.ConstructPerson(face.ID, name);
            Face_MoveFaceToPerson(person, face, (PictureFile)Obj(face.FileId));
        }

        /// <summary>
        /// Only marks the person as hidden. Its faces stay where they are.
        /// </summary>
        public void Faces_HidePerson(FaceViewModel model)
        {
            model.Person.State = Data.FaceState.Hidden;
        }

        /// <summary>
        /// When confirmed, moves the face to the hypothesis person, refreshes covers and cleans up,
        /// and only then repoints model.Person. Returns the person that holds the face afterwards:
        /// the unchanged person when declined.
        /// </summary>
        public Person Faces_ConfirmSuggestion(FaceViewModel model, bool confirmed)
        {
            if (confirmed)
            {
                Face_MoveFaceToPerson(model.HypothesisPerson, model.Face, model.File);
                // model.Person is still the old person here, so its cover is re-picked after it
                // may have lost its cover face.
                Faces_PersonEnsureCover(model.Person);
                Faces_PersonEnsureCover(model.HypothesisPerson);

                GroupPeopleByTheirHues();

                model.Person = model.HypothesisPerson;
            }

            return model.Person;
        }

        /// <summary>
        /// Adds a new face straight to the person without Face_MoveFaceToPerson. No other person is
        /// checked and the metadata name is left as read. The cover becomes the face with the
        /// highest RecognitionConfidence.
        /// </summary>
        public Face Face_CreateNewFaceInPerson(MetaData_Face f, PictureFile file, Person person)
        {
            Face face = CreateFaceInternalMetadataManipulation(f, file);
            face.DnnRecognized = true;
            person.Faces.Add(face.ID);
            face.PersonId = person.ObjID;

            // person.Faces now holds at least the new face, so the highest-confidence pick has a
            // face to return. On a tie the first face in list order wins.
            var mostConfidenceFace = person.Faces.Select(id => (Face)Obj(id)).OrderByDescending(f => f.RecognitionConfidence).FirstOrDefault();
            person.SetCoverFace(mostConfidenceFace.ID);
            return face;
        }

        public void Face_MoveFaceToPerson(Person destPerson, Face face, PictureFile file)
        {
            // уже есть тут, вычищаем и добавляем
            Person currentPerson = null;

            // The destination is not looked at: a person just made with this face as its cover
            // already lists it. SingleOrDefault throws if a face id is listed under two other
            // people, so a face must belong to at most one person.
            currentPerson = _library.Index.Persons.Values.SingleOrDefault(p => p != destPerson && p.Faces.Contains(face.ObjID));
            // If the face came from another person, that person loses it. If it is then empty,
            // cleanup removes it at once. Otherwise its cover is re-picked, since the moved face
            // may have been the cover.
            if (currentPerson != null)
            {
                currentPerson.Faces.Remove(face.ID);
                if (currentPerson.Faces.Count == 0)
                {
                    GroupPeopleByTheirHues();
                }
                else 
                {
                    Faces_PersonEnsureCover(currentPerson);
                }
            }
            // Faces is a set, so a face the destination already holds is listed once.
            destPerson.Faces.Add(face.ID);
            
            // вычищаем схождения в MetaDataArray
            int persFaceFilesContains = file.MetaDataArray.Faces.Count(f => f.FaceObjectId == face.ID);
            // The face's PersonId follows the destination. Below, the file's metadata entries that
            // carry this face id are reconciled with the destination person.
            face.PersonId = destPerson.ID;

            // Zero entries: a new Person-type entry is added, with unknown origin, unrecognized
            // state, the face's X, Y, W and H, and the destination's name. One entry: it is
            // renamed. More than one: see below.
            if (persFaceFilesContains == 0)
            {
                MetaData_Face f = new MetaData_Face()
                {
                    FaceObjectId = face.ID,
                    FaceType = FaceType.Person,
                    Origin = FaceOrigin.Unknown,
                    State = GraphicProcessor.FaceState.Unrecognized,
                    H = face.H,
                    W = face.W,
                    X = face.X,
                    Y = face.Y,
                    Name = destPerson.Name,
                };
                file.MetaDataArray.Faces.Add(f);
            }
            else if (persFaceFilesContains == 1) // найден только один
            {
                // Exactly one entry matches, so Single cannot throw here.
                var restrictedFile = file.MetaDataArray.Faces.Single(fc => fc.FaceObjectId == face.ID);

                restrictedFile.Name = destPerson.Name;
            }
            else
            {
                // странные дела - несколько найдено у лица
                var candidateFile = file.MetaDataArray.Faces.First(fc => fc.H == face.H && fc.W == face.W && fc.X == face.X && fc.Y == face.Y);
                
                // The first entry whose X, Y, W and H equal the face's is kept, and the others
                // with its FaceObjectId are removed. First throws when no entry has the same
                // geometry.
                file.MetaDataArray.Faces.RemoveAll(fc => fc != candidateFile && fc.FaceObjectId == candidateFile.FaceObjectId);
                candidateFile.Name = destPerson.Name;
            }
        }


        /// <summary>
        /// Moves the faces of every listed person into person. If person has no name, it takes the
        /// name of the listed person with the most faces, the earlier one on a tie. Example: Ann
        /// with 5 faces and Bob with 2 give "Ann". If the largest person's name is empty, no name
        /// is taken.
        /// </summary>
        internal void Face_RenamePerson_MetaDataFaces(Person person, List<Person> unwantedPersons)
        {
            var onlyResembles = unwantedPersons.OrderByDescending(p => p.Faces.Count).Select(p => p.Name).FirstOrDefault();

            if (!string.IsNullOrEmpty(onlyResembles) && string.IsNullOrEmpty(person.Name))
            {
                person.Name = onlyResembles;
            }

            foreach (var newMergingPerson in unwantedPersons)
            {
                // The target may be in the list. It is skipped so that its faces are not moved
                // onto itself.
                if (newMergingPerson == person)
                    continue;

                // Copied because each move removes the face from newMergingPerson.Faces during the
                // loop.
                foreach (var faceId in newMergingPerson.Faces.ToList())
                {
                    Face_MoveFaceToPerson(person, (Face)Obj(faceId), (PictureFile)Obj(((Face)Obj(faceId)).FileId));
                }
            }

            // Writes the resulting name to every face's metadata, then removes the emptied people.
            Faces_RenamePerson_MetadataFaces(person, person.Name);
            GroupPeopleByTheirHues();
        }

        /// <summary>
        /// Moves every face of each cluster's person into the target's person and returns the
        /// target unchanged. An item is skipped only when it is the same view-model instance as the
        /// target.
        /// </summary>
        public FaceViewModel Faces_ClustersMerge(FaceViewModel target, List<FaceViewModel> clusters)
        {
            foreach (var item in clusters)
            {
                if (item == target) continue;

                foreach (var faceId in item.Person.Faces.ToList())
                {
                    Face_MoveFaceToPerson(target.Person, (Face)Obj(faceId), (PictureFile)Obj(((Face)Obj(faceId)).FileId));
                }
            }

            GroupPeopleByTheirHues();

            return target;
        }

        /// <summary>
        /// Each person with a non-empty list of rejected faces gets one new unnamed person, seeded
        /// with the first rejected face, and all of that list moves into it. People with empty
        /// lists are skipped.
        /// </summary>
        public void Faces_MoveoutRejectedFaces(Dictionary<Person, List<Face>> rejectedFaces)
        {
            foreach (var personKey in rejectedFaces.Where(r => r.Value.Count > 0))
            {
                // Face_CreatePerson already moves the first face here. When the loop meets it
                // again, the destination is excluded from the lookup and Faces is a set, so
                // nothing is duplicated.
                Face_CreatePerson(personKey.Value.First(), string.Empty, out Person newPerson);

                foreach (var face in rejectedFaces[personKey.Key])
                {
                    Face_MoveFaceToPerson(newPerson, face, (PictureFile)Obj(face.FileId));
                }


                // The source may have lost its cover face among the rejected ones, so its cover is
                // re-picked.
                Faces_PersonEnsureCover(personKey.Key);
                Faces_RenamePerson_MetadataFaces(newPerson, string.Empty);
                Faces_PersonEnsureCover(newPerson);
            }

            GroupPeopleByTheirHues();
        }

        /// <summary>
        /// Moves the listed faces into target only when the person they are listed under has the
        /// same FaceType as target. Other faces stay put. The target's name is written to metadata
        /// after cleanup.
        /// </summary>
        public void Faces_MoveConfirmedFaces(Dictionary<Person, List<Face>> confirmed, Person target)
        {
            foreach (var personKey in confirmed.Keys)
            {

                foreach (var face in confirmed[personKey])
                {
                    // The check uses the listing person's FaceType, not the face's own.
                    if (personKey.FaceType == target.FaceType)
                        Face_MoveFaceToPerson(target, face, (PictureFile)Obj(face.FileId));

                }
            }

            GroupPeopleByTheirHues();

            Faces_RenamePerson_MetadataFaces(target, target.Name);
        }

        /// <summary>
        /// Removes from the input every view model whose face belongs to a closed picture file or
        /// to a picture file in the trash.
        /// </summary>
        public void Faces_FilterProtectedFaces(List<FaceViewModel> input)
        {
            // Ids that no longer resolve to a Face are left out of the set.
            var trashedFileAllFaces = new HashSet<Face>(Safe_GetAllClosedPictureFiles().SelectMany(pf => pf.Faces).Select(id => (Face)Obj(id)).Where(f => f != null));

            var deletedTrashObjects = new HashSet<int>(Trash_GetAllTrashObjects().Select(o => (DbBase)o).OfType<PictureFile>().SelectMany(pf => pf.Faces));

            // The view model's ObjID is resolved as a face id and looked up as a Face object. The
            // next line compares raw ids instead.
            input.RemoveAll(o => trashedFileAllFaces.Contains((Face)Obj(o.ObjID)));
            input.RemoveAll(o => deletedTrashObjects.Contains(o.ObjID));
        }

        /// <summary>
        /// Wipes all face data. Metadata face lists are emptied, faces leave the compare queue,
        /// person covers are deleted, the face and person indexes are replaced with empty ones, the
        /// search index is reset and every picture loses its DomImage and thumbnail flag.
        /// </summary>
        public void Faces_RemoveAllFaces()
        {
            _library.GetPictures().ForEach(f => f.MetaDataArray.Faces = new List<MetaData_Face>());
            var allPictureFiles = new List<Face>(_library.Records.Values.OfType<Face>());
            var allPersons = new List<Person>(_library.Records.Values.OfType<Person>());
            // Both lists are taken from Records before the indexes are replaced below.
            allPictureFiles.ForEach(p => _faceCompareTask.RemoveFromCompareQueue(p.ObjID));
            allPersons.ForEach(DeletePersonCover);

            _library.Index.Faces = new ConcurrentDictionary<int, Face>();
            _library.Index.Persons = new Dictionary<int, Person>();

            DB.DBInstance.ResetSearchIndex();
            _library.GetPictures().ForEach(f =>
            {
                f.DomImage = null;
                f.ThumbnailAvailable = false;
            });

        }

        /// <summary>
        /// In each file, removes every metadata face whose rectangle lies wholly inside a different
        /// rectangle of the same file. Its Face record, person membership, index and search-index
        /// entries go with it. Returns the ids of the files that changed.
        /// </summary>
        public List<int> Faces_RemoveNestedFaces()
        {
            var changedPictureFiles = new List<int>();

            foreach (var file in _library.Index.PictureFiles.Values)
            {
                // Collected first because removing from MetaDataArray.Faces while enumerating it
                // would throw.
                var nestedFaces = new List<MetaData_Face>();
                
                foreach (var fileFace in file.MetaDataArray.Faces)
                {
                    var rectangle = GetFaceRectangle(fileFace);

                    // Identical rectangles are not counted as nested, so exact duplicates are both
                    // kept. Example: a face at centre (50,50) with size 20×20 gives (40,40,20,20).
                    // It lies inside (20,20,60,60), a face at the same centre with size 60×60, so
                    // the smaller one is nested.
                    if (file.MetaDataArray.Faces.Any(f => rectangle != GetFaceRectangle(f) && GetFaceRectangle(f).Contains(rectangle)))
                    {
                        nestedFaces.Add(fileFace);
                    }
                }

                foreach (var nestedFace in nestedFaces)
                {
                    Face dbFace;
                    // An entry with no indexed Face only loses its metadata and keyword.
                    if (_library.Index.Faces.TryGetValue(nestedFace.FaceObjectId, out dbFace))
                    {
                        Person person;
                        Face_GetClusterAndPerson(dbFace, out person);
                        _library.Index.PictureFiles[dbFace.FileId].Faces.Remove(dbFace.ID);
                        if (person != null)
                            person.Faces.Remove(dbFace.ID);
                        _library.Index.Faces.TryRemove(dbFace.ObjID, out Face _);
                        DB.DBInstance.SearchIndex.Remove((ulong)dbFace.ObjID);
                    }
                    file.MetaDataArray.Faces.Remove(nestedFace);
                    // Also drops a keyword equal to the removed face's name.
                    file.MetaDataArray.IPTC_Keywords.Remove(nestedFace.Name);
                }

                // Only files that lost nested faces are reported as changed.
                if (nestedFaces.Count > 0)
                    changedPictureFiles.Add(file.ObjID);
            }

            // Removes people left with no faces by the deletions.
            GroupPeopleByTheirHues();
            return changedPictureFiles;
        }

        private RectangleF GetFaceRectangle(MetaData_Face a)
        {
            // X and Y are the face's centre. Example: X=50, W=20 gives a left edge of 40.
            return new RectangleF(a.X - a.W / 2f, a.Y - a.H / 2f, a.W, a.H);
        }
    }
}
