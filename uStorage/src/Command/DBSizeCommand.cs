/*
 * Returns a total size by summing ThumbnailLength over indexed picture files, faces and persons,
 * plus the library records.
 */
using System.Linq;

namespace uStorage.Command
{
    public class DBSizeCommand : CommandWithReturnValue<ulong>
    {
        public DBSizeCommand() : base(null)
        {
        }
        internal override void ExecuteCore()
        {
            // Each sum is taken in ThumbnailLength's own type before the cast to ulong, and the
            // four parts are added afterwards.
            var filesize = (ulong)executor.Library.Index.PictureFiles.Sum(f => f.Value.ThumbnailLength); // Реальные данные
            var cachesize = (ulong)executor.Library.Index.Faces.Sum(f => f.Value.ThumbnailLength);
            var peoplesize = (ulong)executor.Library.Index.Persons.Sum(f => f.Value.ThumbnailLength);
            var otherSize = (ulong)executor.Library.Records.Sum(c => c.Value.ThumbnailLength);
            returnValue = filesize + cachesize + peoplesize + otherSize;
        }
    }
}
