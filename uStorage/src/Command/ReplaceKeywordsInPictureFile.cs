/*
 * Replaces one keyword on a picture file with another through SetKeyword. Only the file's ObjID is
 * stored, and the file is resolved again when the command executes.
 */
using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class ReplaceKeywordsInPictureFile : BaseCommand
    {
        public ReplaceKeywordsInPictureFile(PictureFile target, string oldWord, string newWord) : base(null)
        {
            args = new List<object>() { target.ObjID, oldWord, newWord };
        }
        internal override void ExecuteCore()
        {
            executor.SetKeyword(executor.Obj((int)args[0]) as PictureFile, (string)args[1], (string)args[2]);
        }
    }
}
