using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class LiveAlbum_SetConditions : BaseCommand
    {
        public LiveAlbum_SetConditions(LiveAlbum smartAlbum, List<LiveAlbumCondition> conditions) : base(null)
        {
            args = new List<object>() { smartAlbum.ObjID, conditions };
        }

        internal override void ExecuteCore()
        {
            // Replaces the album's conditions with the given list; its pictures follow them.
            GetLiveAlbum(args[0]).SetConditions((List<LiveAlbumCondition>)args[1]);
            executor.LiveAlbum_Refresh(GetLiveAlbum(args[0]));
        }
    }
}
