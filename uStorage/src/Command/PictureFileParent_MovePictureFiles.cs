/*
 * Moves files from a source parent to a destination parent by ID, making one executor move call
 * per file.
 */
using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
	
	public class PictureFileParent_MovePictureFiles:BaseCommand
	{
		public PictureFileParent_MovePictureFiles(Data.PictureFileParent destination, List<PictureFile> files, Data.PictureFileParent source):base(null)
		{
			args=new List<object>{
				destination.ObjID,ToIDs(files),source.ObjID
			};
		}
		
		internal override void ExecuteCore()
		{
			var files=ToPictureFiles((List<int>)args[1]);
			foreach(var file in files)
			{
				 // Each call passes the source (index 2) before the destination (index 0), and
				 // both are looked up again on every iteration.
				 executor.PictureFileParent_MovePictureFile(file,GetPictureFileParent(args[2]),GetPictureFileParent(args[0]));
			}
		}
	}
}
