using System;
using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    [Serializable]
    public class SmartAlbum_Duplicate : CommandWithReturnValue<SmartAlbum>
    {
        public SmartAlbum_Duplicate(SmartAlbum smartalbum) : base()
        {
            _params = new List<object>() { smartalbum.ObjID };
        }
        internal override void Execute()
        {
            // The copy comes back as the command's return value.
            returnValue = SmartAlbum_Duplicate(Obj(_params[0]) as SmartAlbum);
        }
    }
}
