/*
 * Stores the parent and file as object IDs; running the command resolves both and adds the file to
 * the parent.
 */
using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
	
	public class PictureFileParent_AddPictureFile :BaseCommand
	{
		public PictureFileParent_AddPictureFile(Data.PictureFileParent parent, Data.PictureFile file):base(null)
		{
			args=new List<object>{
				parent.ObjID,file.ObjID
			};
		}
		
		internal override void ExecuteCore()
		{
			// The executor takes the file before the parent.
			executor.PictureFileParent_AddPictureFile(GetPictureFile(args[1]),GetPictureFileParent(args[0]));
		}
	}
}
