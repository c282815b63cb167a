using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class SmartAlbum_SetConditions : BaseCommand
    {
        public SmartAlbum_SetConditions(SmartAlbum smartAlbum, List<SmartAlbumCondition> conditions) : base()
        {
            _params = new List<object>() { smartAlbum.ObjID, conditions };
        }
        internal override void Execute()
        {
            (Obj(_params[0]) as SmartAlbum).SetConditions((List<SmartAlbumCondition>)_params[1]);
        }
    }
}
