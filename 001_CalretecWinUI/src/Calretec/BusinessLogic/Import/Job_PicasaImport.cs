using System.Threading;
using uCoreServices.FAL;

namespace Calretec.BusinessLogic.Import
{
    /// <summary>
    /// Imports the pictures of the Picasa library: collects the files it lists that still exist,
    /// then adds them as a regular import does.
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
            }
            Picasa.AlbumsAddedCount = Picasa.Albums.Count;
            Picasa.PersonsAddedCount = Picasa.Persons.Count;
            base.Execute(token);
        }
    }
}
