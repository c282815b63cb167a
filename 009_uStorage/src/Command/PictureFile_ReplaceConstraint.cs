using System.Collections.Generic;
using uStorage.Data;
using System.Linq;

namespace uStorage.Command
{
	public class PictureFile_ReplaceConstraint : BaseCommand
	{
		public PictureFile_ReplaceConstraint(PictureFile file, string newSecondName):base(null)
		{
			// Stores the old path instead of an object ID; get resolves the file from it.
			p = new List<object>{ file.OldMicroFullPath, newSecondName };
		}
		
		internal override void __proc()
		{
			var file =get<PictureFile>(0);
			var newSecondName =p[1] as string;
			// Looks up the first-path key that points to this file; null means nothing is changed.
			var a = storage.Library.FirstPaths.Where(fpId => fpId.Value == file.ObjID).Select(a=>a.Key).FirstOrDefault();
			if (a != null)
			{
				storage.Library.FirstPaths.Remove(a,out _);
				file.SecondName = newSecondName;
				// The key is re-added lower-cased under the new full path, after the rename.
				storage.Library.FirstPaths.TryAdd(file.FullFilePath.ToLower(), file.ObjID);
			}			
		}
	}
}
