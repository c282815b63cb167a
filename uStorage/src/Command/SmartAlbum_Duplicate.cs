/*
 * Copies a smart album, found by its stored ID, through the executor and returns the copy as the
 * command's value.
 */
using System;
using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    [Serializable]
    public class SmartAlbum_Duplicate : CommandWithReturnValue<SmartAlbum>
    {
        public SmartAlbum_Duplicate(SmartAlbum smartalbum) : base(null)
        {
            // The stored argument is just the album's integer ID.
            args = new List<object>() { smartalbum.ObjID };
        }
        internal override void ExecuteCore()
        {
            // The copy comes back as the command's return value.
            returnValue = executor.Clone_SmartAlbum(executor.Obj((int)args[0]) as SmartAlbum);
        }
    }
}
