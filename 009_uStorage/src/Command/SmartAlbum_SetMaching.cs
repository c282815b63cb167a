using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class SmartAlbum_SetMaching : BaseCommand
    {
        public SmartAlbum_SetMaching(SmartAlbum smartAlbum , bool maching) : base()
        {
            _params = new List<object>() { smartAlbum.ObjID, maching };
        }
        internal override void Execute()
        {
            (Obj(_params[0]) as SmartAlbum).SetMaching((bool)_params[1]);
        }
    }
}
