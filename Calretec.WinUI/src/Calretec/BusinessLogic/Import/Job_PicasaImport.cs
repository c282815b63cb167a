using System.Threading;
using uCoreServices.BusinessLogic;
using uCoreServices.FAL;
using uStorage;
using uStorage.Command;
using uStorage.Data;

namespace Calretec.BusinessLogic.Import
{
    /// <summary>
    /// Imports the pictures of the Picasa library: collects the files it lists that still exist,
    /// adds them as a regular import does, with their named faces (the library makes the people of
    /// them), then makes Picasa's albums with their pictures.
    /// </summary>
    public class Job_PicasaImport : Job_Import
    {
        public Job_PicasaImport(PicasaDatabase picasa, bool confirmFirst)
            : base(Array.Empty<FileSystemInfoExt>(), null, false, confirmFirst)
        {
            Picasa = picasa;
        }

        public PicasaDatabase Picasa { get; }

        protected override void Execute(CancellationToken token)
        {
            Phase = ImportPhase.PreparingPicasa;
            Picasa.TotalCount = Picasa.Files.Count;
            Update();
            Phase = ImportPhase.Enumerating;
            var folders = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (string path in Picasa.Files)
            {
                token.ThrowIfCancellationRequested();
                if (File.Exists(path))
                {
                    Files.Add(new FileInfoExt(path));
                    folders.Add(Path.GetDirectoryName(path) ?? string.Empty);
                }
                Picasa.FilesCount++;
                Picasa.FoldersCount = folders.Count;
                Update();
            }
            int persons = DB.DBInstance.Executor.Faces_GetPersons().Count;
            base.Execute(token);
            if (AddedPictures.Count + FoundPictures.Count == 0)
            {
                return;
            }
            Picasa.PersonsAddedCount = DB.DBInstance.Executor.Faces_GetPersons().Count - persons;
            AddAlbums();
            Update();
        }

        /// <summary>Picasa's faces of the file join what was read from it; a name the library knows joins its person.</summary>
        protected override void OnRead(FileInfoExt file, FileImportResult import)
        {
            if (!Picasa.Faces.TryGetValue(file.FullName, out List<GraphicProcessor.MetaData_Face> faces))
            {
                return;
            }
            import.Metadata.Faces ??= new List<GraphicProcessor.MetaData_Face>();
            List<Person> known = DB.DBInstance.Executor.Faces_GetPersons();
            foreach (GraphicProcessor.MetaData_Face face in faces)
            {
                face.Id = import.Metadata.Faces.Count;
                face.PersonId = known.FirstOrDefault(p => p.Name == face.Name)?.ObjID ?? 0;
                import.Metadata.Faces.Add(face);
            }
        }

        /// <summary>Each Picasa album becomes an album of the library's root folder, holding its imported pictures.</summary>
        private void AddAlbums()
        {
            Dictionary<string, PictureFile> pictures = AddedPictures.Concat(FoundPictures).OfType<PictureFile>()
                .GroupBy(p => p.GetFullFilePath(), StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase);
            foreach (string name in Picasa.Albums)
            {
                Album album = DB.DBInstance.ExecCommand(new Album_CreateNewInFolder(DB.DBInstance.Executor.RootFolder, name));
                if (album == null)
                {
                    continue;
                }
                List<PictureFile> inAlbum = (Picasa.AlbumFiles.TryGetValue(name, out List<string> files) ? files : new List<string>())
                    .Select(f => pictures.TryGetValue(f, out PictureFile p) ? p : null).Where(p => p != null).ToList();
                if (inAlbum.Count > 0)
                {
                    DB.DBInstance.ExecCommand(new PictureFileParent_AddPictureFiles(album, inAlbum));
                }
                Picasa.AlbumsAddedCount++;
            }
        }
    }
}
