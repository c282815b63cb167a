using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class WebAlbum_Delete: BaseCommand
    {
        public WebAlbum_Delete(WebAlbum album) : base()
        {
            _params = new List<object>() { album.ObjID };
        }
        internal override void Execute()
        {
            WebAlbum smartAlbum = (WebAlbum)Obj((int)_params[0]);
            // The album is removed through the folders path, and then the cache is reset.
            Folders_Remove(smartAlbum);
            ResetCache();
        }
    }
}
