/*
 * Moves one file between parents by ID. Execution removes the file from the source parent, then
 * adds it to the destination parent.
 */
using System.Collections.Generic;
using uStorage.Data;
namespace uStorage.Command
{
	
	public class PictureFileParent_ChangeParent : BaseCommand
	{
		public PictureFileParent_ChangeParent(Data.PictureFileParent destination, Data.PictureFile file, Data.PictureFileParent source):base(null)
		{
			// Index order is destination, file, source, and ExecuteCore reads them as indexes 0, 1
			// and 2.
			args=new List<object>{ destination.ObjID, file.ObjID, source.ObjID };
		}
		internal override void ExecuteCore()
		{
			executor.PictureFileParent_DeletePictureFiles(new List<PictureFile>{GetPictureFile(args[1])},GetPictureFileParent(args[2]));
			executor.PictureFileParent_AddPictureFile(GetPictureFile(args[1]),GetPictureFileParent(args[0]));
		}
	}
}
