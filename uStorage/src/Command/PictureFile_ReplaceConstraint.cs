/*
 * Changes a file's StringFileSecondPath and re-keys its IdsByKey entry to match the new path.
 */
using System.Collections.Generic;
using uStorage.Data;
using System.Linq;

namespace uStorage.Command
{
	public class PictureFile_ReplaceConstraint : BaseCommand
	{
		public PictureFile_ReplaceConstraint(PictureFile file, string newSecondName):base(null)
		{
			args=new List<object>{ file.FullFilePath, newSecondName };
		}
		
		internal override void ExecuteCore()
		{
			var file =GetPictureFile(args[0]);
			var newSecondName =args[1] as string;
			// Finds the IdsByKey entry that maps to this file's ID. If there is no such entry,
			// nothing changes.
			var key = executor.Library.Index.IdsByKey.Where(fpId => fpId.Value == file.ObjID).Select(a=>a.Key).FirstOrDefault();
			if (key != null)
			{
				// The old key is removed first. The new lowercase key is read from FullFilePath
				// only after StringFileSecondPath has been assigned.
				executor.Library.Index.IdsByKey.Remove(key,out _);
				file.StringFileSecondPath = newSecondName;
				executor.Library.Index.IdsByKey.TryAdd(file.FullFilePath.ToLower(), file.ObjID);
			}			
		}
	}
}
