/*
 * Removes one face from one picture file by wrapping each in a single-element array for the
 * executor's batch Faces_Delete.
 */
using uStorage.Data;

namespace uStorage.Command
{
    public class Face_RemoveFromFile : BaseCommand
    {
        public Face_RemoveFromFile(Face face, PictureFile file) : base(null)
        {
            // Face ID goes in slot 0 and file ID in slot 1; ExecuteCore resolves them in the
            // opposite order, and since the lookups are independent this does not matter.
            args = new System.Collections.Generic.List<object>() { face.ObjID, file.ObjID };
        }

        internal override void ExecuteCore()
        {
            var file = GetPictureFile(args[1]);
            var face = GetFace(args[0]);
            executor.Faces_Delete(new Face[] { face }, new PictureFile[] { file });
        }
    }
}
