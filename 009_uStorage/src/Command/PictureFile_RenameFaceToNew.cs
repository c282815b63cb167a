using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
	
	public class PictureFile_RenameFaceToNew : CommandWithReturnValue<bool>
	{
		public PictureFile_RenameFaceToNew(Face face, string newName):base(null)
		{
			p = new List<object>{ face.ObjID, newName };
		}
		internal override void __proc()
		{
			Face face = this.get<Face>(0);
			// Calls ToString on the name, so a null name throws.
			string newName=p[1].ToString();
			returnValue = storage.Faces_RenameFaceToNew(face, newName);
		}
	}
}
