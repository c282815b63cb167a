/*
 * Replaces a smart album's conditions with the given list, resolving the album by its stored ID
 * when the command runs.
 */
using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class SmartAlbum_SetConditions : BaseCommand
    {
        public SmartAlbum_SetConditions(SmartAlbum smartAlbum, List<SmartAlbumCondition> conditions) : base(null)
        {
            // The album is kept as an ID, but the conditions list is stored as the object itself.
            args = new List<object>() { smartAlbum.ObjID, conditions };
        }
        internal override void ExecuteCore()
        {
            (executor.Obj((int)args[0]) as SmartAlbum).SetConditions((List<SmartAlbumCondition>)args[1]);
        }
    }
}
