/*
 * Stores only a parent's ID. Execution resolves the parent and calls the executor's
 * single-argument delete, which takes no file list.
 */
using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
	public class PictureFileParent_DelAllPictureFiles :BaseCommand
	{
		public PictureFileParent_DelAllPictureFiles(Data.PictureFileParent parent):base(null)
		{
			args=new List<object>{parent.ObjID};
		}
		
		internal override void ExecuteCore()
		{
			executor.PictureFileParent_DeletePictureFile(GetPictureFileParent(args[0]));
		}
	}
}
