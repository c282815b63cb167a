/*
 * Removes geolocation from the given files. The sequence reference is stored as passed, not
 * copied, so a lazy query is enumerated only when ExecuteCore runs.
 */
using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    /// <summary>
    /// Удалить геолокацию у указанных файлов
    /// </summary>
    public class Location_Remove : BaseCommand
    {
        public Location_Remove(IEnumerable<PictureFile> files) : base(null)
        {
            args = new List<object>() { files };
        }

        internal override void ExecuteCore()
        {
            executor.Geo_RemoveLocations(args[0] as IEnumerable<PictureFile>);
        }
    }
}
