using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class RemoveKeywordsInPictureFile : BaseCommand
    {
        public RemoveKeywordsInPictureFile(PictureFile target, string keyword) : base()
        {
            // Stores the object ID instead of the file, so Execute looks it up again in the
            // library.
            _params = new List<object>() { target.ObjID, keyword };
        }
        internal override void Execute()
        {
            PictureFile_RemoveWord(Obj(_params[0]) as PictureFile, (string)_params[1]);
        }
    }
}
