using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class ReplaceKeywordsInPictureFile : BaseCommand
    {
        public ReplaceKeywordsInPictureFile(PictureFile target, string oldWord, string newWord) : base()
        {
            // Keeps the ID and both words; Execute resolves the file again by ID.
            _params = new List<object>() { target.ObjID, oldWord, newWord };
        }
        internal override void Execute()
        {
            PictureFile_ReplaceWord(Obj(_params[0]) as PictureFile, (string)_params[1], (string)_params[2]);
        }
    }
}
