/*
 * Face-recognition data handling for the library: removing old face-folder and person structures,
 * listing persons and clusters, building FaceViewModel lists from faces and their picture files,
 * counting how far face processing has got, deleting faces and choosing a person's cover face. All
 * of it reads and changes the shared Library.Index collections (Persons, Faces, PictureFiles,
 * PictureFileLinks, IdsByKey), Library.Links and DB.Instance. Several queries first collect the
 * DeletedObjectID of every TrashObject into a set so that trashed files are left out. Most
 * view-model lists go through Faces_FilterProtectedFaces before they are returned.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using uCoreServices;
using uCoreServices.Enumerations;
using uStorage.Data;
using uStorage.ViewModel;

namespace uStorage;

public partial class InstanceExecutor
{
    /// <summary>
    /// Does nothing unless a FaceFile link with A equal to FaceFolder exists. Otherwise it removes
    /// objects parented by face smart albums, links whose B is one of those albums, objects
    /// parented by FaceFolder, and finally that link.
    /// </summary>
    internal void UNFaceTreatment()
    {
        // Every FaceFile link must be a Link_FolderA_Inside_FolderB, because Cast throws on the
        // first element of another type.
        var pFile = Library.Links
            .Where(l => l.Type == LinksEnum.FaceFile)
            .Cast<Link_FolderA_Inside_FolderB>()
            .FirstOrDefault(l => l.A == StaticRes.FaceFolder);

        if (pFile == null)
            return;

        // The album list is built before any removal, so the RemoveAll predicates below check a
        // fixed list while the dictionary shrinks.
        var faceAlbums = DB.Instance.DictT<DbBase>()
            .Where(db => db is SmartAlbum)
            .Cast<SmartAlbum>()
            .Where(p => p.Type == SmartAlbumType.Face)
            .ToList();

        DB.Instance.DictT<DbBase>().RemoveAll(db => faceAlbums.Any(album => db.ParentID == album.ObjID));
        Library.Links.RemoveAll(l => faceAlbums.Any(album => l.GetB.ObjID == album.ObjID));

        DB.Instance.DictT<DbBase>().RemoveAll(db => db.ParentID == StaticRes.FaceFolder);
        Library.Links.Remove(pFile);
    }

    /// <summary>
    /// Clears person data kept under StaticRes.Person: links to FaceFolder, FaceFile links from
    /// Person, Person objects, picture files, and their dependences. It then prunes dangling face
    /// ids and stale IdsByKey entries.
    /// </summary>
    internal void UNPersonTreatment()
    {
        // Delete inaccessible pictures
        Library.Index.PictureFileLinks
            .Where(kvp => kvp.Key.B == StaticRes.FaceFolder)
            .ToList()
            .ForEach(kvp => DeleteLink(kvp.Key));

        Library.Links.RemoveAll(l => l.Type == LinksEnum.FaceFile && l.GetA.ID == StaticRes.Person);

        DB.Instance.DictT<DbBase>().Where(db => db is Person).Cast<Person>()
            .Where(p => p.ParentID == StaticRes.Person)
            .ForEach(p => DB.Instance.DictT<Person>().RemoveFromDict(p));

        Library.Index.PictureFiles
            .Where(kvp => kvp.Value.FirstpathId == StaticRes.Person)
            .ForEach(kvp => DB.Instance.DictT<PictureFile>().RemoveFromDict(kvp.Value));

        // The log line is written only when at least one link matches; an empty list deletes
        // nothing.
        var invalidLinks = Library.Index.PictureFileLinks.Where(kvp => kvp.Key.B == StaticRes.Person).ToList();

        if (invalidLinks.Any())
            uCoreServices.Logger.Logger.Append($"Deleting {invalidLinks.Count} Person links id but could have access to folder");

        invalidLinks.ForEach(kvp => DeleteDependence(kvp.Value));

        // Keeps each person's face set in line with the Faces index by dropping ids that no longer
        // resolve.
        foreach (var person in Library.Index.Persons.Values)
            person.Faces.RemoveWhere(i => !Library.Index.Faces.ContainsKey(i));

        // Drops entries of IdsByKey whose value is a known picture that is still unprocessed.
        // Faces_GetAllNotProcessedFiles is called again for each entry, so the cost grows with
        // both counts.
        Library.Index.IdsByKey
            .Where(kvp => Library.Index.PictureFiles.ContainsKey(kvp.Value) &&
                          Faces_GetAllNotProcessedFiles().Any(f => f.ObjID == kvp.Value))
            .ToList()
            .ForEach(kvp => Library.Index.IdsByKey.TryRemove(kvp.Key, out _));
    }

    /// <summary>
    /// Persons whose Name is null, empty or whitespace are left out.
    /// </summary>
    public List<Person> Faces_GetPersons()
    {
        return Library.Index.Persons
            .Values.Where(p => !string.IsNullOrWhiteSpace(p.Name)).ToList();
    }

    /// <summary>
    /// Named and unnamed persons both count here; only a non-empty face set is required.
    /// </summary>
    public List<Person> Faces_GetPersonsWithUnnamed()
    {
        return Library.Index.Persons
            .Values.Where(p => p.Faces.Count > 0).ToList();
    }

    /// <summary>
    /// skipHidden false keeps clusters with HideCluster set; skipNamed true keeps only blank-named
    /// persons. Example: skipHidden true, skipNamed false returns every non-hidden person.
    /// </summary>
    public List<Person> Faces_GetClusters(bool skipHidden, bool skipNamed)
    {
        if (skipNamed)
            return Library.Index.Persons
                .Values.Where(p => !skipHidden || !p.HideCluster)
                .Where(p => string.IsNullOrWhiteSpace(p.Name)).ToList();
        else
            return Library.Index.Persons
                .Values.Where(p => !skipHidden || !p.HideCluster).ToList();
    }

    /// <summary>
    /// Maps each face id to its Face and that face's PictureFile. It keeps only faces that are not
    /// deleted and have UnknownConfidence, and files that are not removed and not in the trash.
    /// </summary>
    public Dictionary<Face, PictureFile> Faces_Cluster_GetFiles(Person cluster)
    {
        var fileIdInTrash = new HashSet<int>();

        foreach (var trashObject in DB.Instance.DictT<DbBase>().OfType<TrashObject>().Select(n => n.DeletedObjectID))
            fileIdInTrash.Add(trashObject);

        return cluster.Faces.ToDictionary(f => DB.Get<Face>(f), f => DB.Get<PictureFile>(DB.Get<Face>(f).FileId)).
            Where(kvp => !kvp.Key.Deleted && !kvp.Value.IsRemoved).
            Where(kvp => kvp.Key.UnknownConfidence).
            Where(kvp => !fileIdInTrash.Contains(kvp.Value.ObjID)).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
    }

    /// <summary>
    /// A face is included only when its id is in the Faces index and its FileId is in PictureFiles.
    /// noFilter true skips Faces_FilterProtectedFaces.
    /// </summary>
    public List<FaceViewModel> Faces_PersonGetAllFaces(Person person, bool noFilter = false)
    {
        var models = new List<FaceViewModel>();
        foreach (var faceId in person.Faces)
            if (Library.Index.Faces.ContainsKey(faceId))
            {
                var face = (Face)Obj(faceId);

                if (Library.Index.PictureFiles.ContainsKey(face.FileId))
                    models.Add(new FaceViewModel(Library.Index.PictureFiles[face.FileId], (Face)Obj(faceId)) { Person = person, ConfirmState = ThumbConfirmation.ConfirmFaceQuestion });
            }

        if (!noFilter)
            Faces_FilterProtectedFaces(models);
        return models;
    }

    /// <summary>
    /// Moves every face of the person, protected ones too because noFilter is true, through
    /// ChangeFaceCluster, and queues each affected file for face work. It then drops the person's
    /// FaceFile links and the person.
    /// </summary>
    internal void MergePerson(Person person)
    {
        var models = Faces_PersonGetAllFaces(person, true);

        // save the faces of the person
        var facesOfPerson = new HashSet<Face>(models.Select(fm => fm.Face));
        var facesIdOfPerson = new HashSet<int>(facesOfPerson.Select(f => f.ID));
        // save files that the faces of the person are on
        var filesOfPerson = models.Select(fm => fm.File).Distinct().ToList();

        facesOfPerson.ForEach(ChangeFaceCluster);

        filesOfPerson.ForEach(file => Library.Faces_AddChangeWorkload(file.ID));

        // A link goes only if the file still lists at least one face id gathered from this person.
        filesOfPerson.ForEach(file => Library.Links.RemoveAll(l => l.Type == LinksEnum.FaceFile &&
                                                                   l.GetA.ID == person.ObjID &&
                                                                   l.GetB.ID == file.ID &&
                                                                   file.Faces.Any(facesIdOfPerson.Contains)));

        Library.Index.Persons.Remove(person.ObjID);
    }

    /// <summary>
    /// Persons with an empty face set appear with a count of 0.
    /// </summary>
    public Dictionary<Person, int> Faces_Persons_CountFaces()
    {
        return Library.Index.Persons.ToDictionary(kvp => kvp.Value,
            kvp => kvp.Value.Faces.Count);
    }

    /// <summary>
    /// The result is a one-element list holding the given person.
    /// </summary>
    public List<Person> Faces_PersonGetAllClusters(Person person)
    {
        return [person];
    }

    public List<FaceViewModel> Faces_PersonModels(Dictionary<Face, Person> map)
    {
        List<FaceViewModel> lf = map.Select(kvp => Faces_BuildViewModel(kvp.Key, kvp.Value)).ToList();

        Faces_FilterProtectedFaces(lf);

        return lf;
    }

    /// <summary>
    /// Builds at most one view model per unnamed person. The break leaves the inner loop at the
    /// first non-deleted face whose id and file are both indexed. Example: faces [deleted, file
    /// missing, ok] yields only the third.
    /// </summary>
    public List<FaceViewModel> Faces_GetAllUnknown()
    {
        var lf = new List<FaceViewModel>();
        foreach (var person in Library.Index.Persons.Values.Where(p => string.IsNullOrWhiteSpace(p.Name)))
            foreach (var face in person.Faces.Select(id => (Face)Obj(id)).Where(f => f.Deleted == false).ToList())
                if (Library.Index.Faces.ContainsKey(face.ID))
                {
                    var indexedFace = (Face)Obj(face.ID);

                    if (Library.Index.PictureFiles.ContainsKey(indexedFace.FileId))
                    {
                        var pict = (PictureFile)Obj(indexedFace.FileId);
                        lf.Add(new FaceViewModel(pict, face) { Person = person, ConfirmState = ThumbConfirmation.ConfirmFaceQuestion });
                        break;
                    }
                }

        Faces_FilterProtectedFaces(lf);
        return lf;
    }

    /// <summary>
    /// The trash and FaceIdxAssignment are checked, but IsRemoved is not, unlike totalCount below.
    /// </summary>
    public List<PictureFile> Faces_GetAllNotProcessedFiles()
    {
        var fileIdInTrash = new HashSet<int>();

        foreach (var trashObject in DB.Instance.DictT<DbBase>().OfType<TrashObject>().Select(n => n.DeletedObjectID).Distinct())
            fileIdInTrash.Add(trashObject);

        return Library.Index.PictureFiles.Values
            .Where(f => !fileIdInTrash.Contains(f.ObjID) && f.FaceIdxAssignment != DB.FaceIdxAssign.Ok).ToList();
    }

    /// <summary>
    /// totalCount skips removed and trashed files, personsCount counts every person, and
    /// notProcessed builds the trash set again through Faces_GetAllNotProcessedFiles.
    /// </summary>
    public void Faces_GetAllNotProcessedFilesCount(out int totalCount, out int personsCount, out int notProcessed)
    {
        var fileIdInTrash = new HashSet<int>();

        foreach (var trashObject in DB.Instance.DictT<DbBase>().OfType<TrashObject>().Select(n => n.DeletedObjectID).Distinct())
            fileIdInTrash.Add(trashObject);

        totalCount = Library.Index.PictureFiles
            .Count(kvp => !kvp.Value.IsRemoved && !fileIdInTrash.Contains(kvp.Value.ObjID));

        personsCount = Library.Index.Persons.Count;
        notProcessed = Faces_GetAllNotProcessedFiles().Count();
    }

    /// <summary>
    /// The tuple names do not match what is counted: pictures counts Ok, thumb counts
    /// VersionRequest, people counts Failure, and faces is the size of the Faces index.
    /// </summary>
    public (int pictures, int thumb, int people, int faces) Faces_Count()
    {
        return (
            Library.Index.PictureFiles.Values.Count(f => f.FaceIdxAssignment == DB.FaceIdxAssign.Ok),
            Library.Index.PictureFiles.Values.Count(f => f.FaceIdxAssignment == DB.FaceIdxAssign.VersionRequest),
            Library.Index.PictureFiles.Values.Count(f => f.FaceIdxAssignment == DB.FaceIdxAssign.Failure),
            Library.Index.Faces.Count);
    }

    public List<FaceViewModel> Faces_Get(PictureFile file) => Faces_Get(new List<PictureFile> { file });

    /// <summary>
    /// Duplicate files are removed first, since Faces_Get would otherwise repeat their faces. Each
    /// person found on the files then gives one model built from the person's CoverFaceId and that
    /// face's file. Persons whose cover face or file does not resolve are skipped.
    /// </summary>
    public List<FaceViewModel> Faces_GetDistinct(List<PictureFile> files)
    {
        var faces = new List<FaceViewModel>();

        files = files.Distinct().ToList();

        foreach (var grouper in Faces_Get(files).GroupBy(fvm => fvm.Person).ToList())
            if (ObjectNullable(grouper.Key.CoverFaceId) is Face f && ObjectNullable(f.FileId) is PictureFile pf)
                faces.Add(new FaceViewModel(pf, f) { Person = grouper.Key });

        return faces;
    }

    /// <summary>
    /// Face ids of all files are flattened. Deleted faces, faces whose FileId does not resolve and
    /// faces without a resolvable PersonId are skipped.
    /// </summary>
    public List<FaceViewModel> Faces_Get(List<PictureFile> files)
    {
        var faces = new List<FaceViewModel>();
        // file is the PictureFile named by the face's own FileId, not necessarily the list entry
        // the id came from.
        foreach (var (face, file) in files.SelectMany(f => f.Faces).Select(id => (Face)Obj(id)).Where(f => !f.Deleted)
                     .Select(f => (f, ObjectNullable(f.FileId) as PictureFile)).Where(t => t.Item2 != null).ToList())
        {
            if (ObjectNullable(face.PersonId) is Person person)
            {
                var model = new FaceViewModel(file!, face) { Person = person };

                // Face.PersonId and Person.Faces must agree; a face whose person doesn't list it
                // throws.
                if (!model.Person.Faces.Contains(face.ObjID))
                    throw new InvalidOperationException();

                faces.Add(model);
            }
        }

        Faces_FilterProtectedFaces(faces);

        return faces;
    }

    /// <summary>
    /// Linear search over all persons; person is null when no person holds the face.
    /// </summary>
    public void Face_GetClusterAndPerson(Face face, out Person person)
    {
        person = Library.Index.Persons.Values.FirstOrDefault(p => p.Faces.Contains(face.ObjID))!;
    }

    public void Faces_Delete(IEnumerable<Face> faces, IEnumerable<PictureFile> files)
    {
        var facesList = faces.ToList();
        var facesIds = new HashSet<int>(facesList.Select(f => f.ObjID));

        // Removes the faces from the face store
        facesList.ForEach(f => Library.Index.Faces.TryRemove(f.ObjID, out _));

        // Marks the pictures of the faces as changed
        facesList.ForEach(f => Library.Faces_AddChangeWorkload(f.FileId));

        // ToList takes a snapshot so persons can be removed from the index inside the loop.
        foreach (var person in Library.Index.Persons.Values.ToList())
        {
            person.Faces.RemoveWhere(fid => facesIds.Contains(fid));
            // Named persons stay even with no faces; only empty, unnamed ones are removed.
            if (person.Faces.Count == 0 && string.IsNullOrEmpty(person.Name))
                Library.Index.Persons.Remove(person.ObjID);
        }
    }

    /// <summary>
    /// userCoverId 0 means no user choice. A given id is used only if it is among the filtered
    /// models; otherwise the automatic branch runs.
    /// </summary>
    public void Faces_PersonEnsureCover(Person person, int userCoverId = 0)
    {
        var models = Faces_PersonGetAllFaces(person, noFilter: false);

        var coverViewModel = userCoverId != 0 ? models.FirstOrDefault(m => m.Face.ObjID == userCoverId) : null;

        if (coverViewModel != null)
        {
            person.SetCoverFace(coverViewModel.Face.ID);
            person.LargeCoverFileId = coverViewModel.File.ID;
            person.UserCover = true;
            // When DBToBusinessLogic is null, the cover is still set but no thumbnail update is
            // sent.
            DBToBusinessLogic?.PersonThumb(coverViewModel);
        }
        else
        {
            var smallest = BestCoverCandidate(person);
            var user = models.FirstOrDefault(m => m.Face.ObjID == person.CoverFaceId);

            // Pick the next if one exists and either it's not marked as user cover, or it's the same as the user cover or there's not a user cover picked
            if (smallest != null && (person.LargeCoverFileId != smallest.File.ID && !person.UserCover || user == null))
            {
                person.SetCoverFace(smallest.Face.ID);
                person.LargeCoverFileId = smallest.File.ID;
                DBToBusinessLogic?.PersonThumb(smallest);
            }
        }
    }
}
