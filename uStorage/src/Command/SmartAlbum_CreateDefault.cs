/*
 * Builds a new smart album through Fabric with the given name and sets it to match all of its
 * conditions. The album is then created in the database and returned through returnValue.
 */
using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class SmartAlbum_CreateDefault : CommandWithReturnValue<SmartAlbum>
    {
        public SmartAlbum_CreateDefault(string name) : base(null)
        {
            args = new List<object>() { name };
        }
        internal override void ExecuteCore()
        {

            SmartAlbum smartAlbum = Fabric.ConstructSmartAlbum().SetName(args[0] as string) as SmartAlbum;
            smartAlbum.SetMatchAll(true);
            smartAlbum.CreateInDatabase();

            returnValue = smartAlbum;
        }
    }
}
