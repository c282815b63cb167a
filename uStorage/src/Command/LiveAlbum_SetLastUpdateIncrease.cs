/*
 * Sets one live album's update increase; the album is stored by ObjID and resolved with
 * GetLiveAlbum at execution, unlike the LastImport variant, which has no target object.
 */
using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class LiveAlbum_SetLastUpdateIncrease : BaseCommand
    {
        public LiveAlbum_SetLastUpdateIncrease(LiveAlbum album, int value) : base(null)
        {
            args = new List<object>() { album.ObjID, value };
        }

        internal override void ExecuteCore()
        {
            // The int overload of SetLastUpdateIncrease takes the increase value.
            GetLiveAlbum(args[0]).SetLastUpdateIncrease((int)args[1]);
        }
    }
}
