/*
 * Stores a parent and one file as IDs. Both are resolved again at execution so the executor can
 * attach the file to that parent.
 */
using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
	
	public class PictureFileParent_AttachPictureFile:BaseCommand
	{
		public PictureFileParent_AttachPictureFile(PictureFileParent parent, PictureFile file):base(null)
		{
			args=new List<object>{
				parent.ObjID,file.ObjID
			};
		}
		
		internal override void ExecuteCore()
		{
			executor.PictureFileParent_AttachPictureFile(GetPictureFile(args[1]),GetPictureFileParent(args[0]));
		}
	}
}
