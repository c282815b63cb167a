/*
 * Stores the file IDs and a parent ID, with the list at index 0 and the parent at index 1.
 * Execution turns the IDs back into files and has the executor delete them from that parent.
 */
using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
	public class PictureFileParent_DelPictureFiles : BaseCommand
	{
		public PictureFileParent_DelPictureFiles(List<PictureFile> list, Data.PictureFileParent parent):base(null)
		{
			args=new List<object>{
				ToIDs(list),parent.ObjID
			};
		}
		
		internal override void ExecuteCore()
		{
			executor.PictureFileParent_DeletePictureFiles(ToPictureFiles((List<int>)args[0]),GetPictureFileParent(args[1]));
		}
	}
}
