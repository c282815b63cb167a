/*
 * Renames a face, stored by ID, to a new name through the executor and returns the executor's
 * boolean result.
 */
using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
	
	public class PictureFile_RenameFaceToNew : CommandWithReturnValue<bool>
	{
		public PictureFile_RenameFaceToNew(Face face, string newName):base(null)
		{
			args=new List<object>{ face.ObjID, newName };
		}
		internal override void ExecuteCore()
		{
			Face face = this.GetFace(args[0]);
			string newName=args[1].ToString();
			returnValue = executor.Faces_RenameFaceToNew(face, newName);
		}
	}
}
