/*
 * Passes the given flag to SetMatchAll on the smart album found by its stored ID;
 * SmartAlbum_CreateDefault passes true there.
 */
using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class SmartAlbum_SetMaching : BaseCommand
    {
        public SmartAlbum_SetMaching(SmartAlbum smartAlbum , bool maching) : base(null)
        {
            args = new List<object>() { smartAlbum.ObjID, maching };
        }
        internal override void ExecuteCore()
        {
            (executor.Obj((int)args[0]) as SmartAlbum).SetMatchAll((bool)args[1]);
        }
    }
}
