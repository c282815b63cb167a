/*
 * Keeps destination, file and source as object IDs and, when run, resolves all three and moves the
 * file between the two parents.
 */
using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
	
	public class PictureFileParent_MovePictureFile : BaseCommand
	{
		public PictureFileParent_MovePictureFile(Data.PictureFileParent destination, PictureFile file, Data.PictureFileParent source):base(null)
		{
			// Uses the same argument order as ChangeParent, but the move is a single executor
			// call.
			args=new List<object>{ destination.ObjID, file.ObjID, source.ObjID };
		}

		internal override void ExecuteCore()
		{
			// The file goes from source (index 2) to destination (index 0).
			executor.PictureFileParent_MovePictureFile(GetPictureFile(args[1]),GetPictureFileParent(args[2]),GetPictureFileParent(args[0]));
		}
	}
}
