/*
 * Removes one keyword from a picture file. The command keeps only the file's ObjID and resolves
 * the object through the executor when it runs.
 */
using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class RemoveKeywordsInPictureFile : BaseCommand
    {
        public RemoveKeywordsInPictureFile(PictureFile target, string keyword) : base(null)
        {
            args = new List<object>() { target.ObjID, keyword };
        }
        internal override void ExecuteCore()
        {
            executor.RemoveKeyword(executor.Obj((int)args[0]) as PictureFile, (string)args[1]);
        }
    }
}
