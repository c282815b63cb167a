/*
 * Deletes a web album resolved from its stored ObjID by passing it to RemoveAlbumFromDB, and then
 * resets the executor's cache.
 */
using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class WebAlbum_Delete: BaseCommand
    {
        public WebAlbum_Delete(WebAlbum album) : base(null)
        {
            args = new List<object>() { album.ObjID };
        }
        internal override void ExecuteCore()
        {
            WebAlbum smartAlbum = (WebAlbum)executor.Obj((int)args[0]);
            executor.RemoveAlbumFromDB(smartAlbum);
            executor.ResetCache();
        }
    }
}
