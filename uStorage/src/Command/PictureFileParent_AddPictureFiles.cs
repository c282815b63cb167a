/*
 * Stores the parent and the files as IDs. At execution they are resolved back to objects, and the
 * executor adds the files to the parent.
 */
using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
	
	public class PictureFileParent_AddPictureFiles:BaseCommand
	{
		public PictureFileParent_AddPictureFiles(Data.PictureFileParent parent, List<PictureFile> files):base(null)
		{
			args=new List<object>{parent.ObjID, ToIDs(files)};
		}
		
		internal override void ExecuteCore()
		{
			executor.PictureFileParent_AddPictureFiles(ToPictureFiles((List<int>)args[1]),GetPictureFileParent(args[0]));
		}
	}
}
