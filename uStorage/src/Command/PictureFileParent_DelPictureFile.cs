using System.Collections.Generic;
using uStorage.Data;
namespace uStorage.Command
{
	
	public class PictureFileParent_DelPictureFile :BaseCommand
	{
		public PictureFileParent_DelPictureFile(Data.PictureFileParent parent, PictureFile file ):base(null)
		{
			args=new List<object>{
				parent.ObjID,file.ObjID
			};
		}
		
		internal override void ExecuteCore()
		{
			// Removing one file uses the delete call with a one-item list for this parent.
			executor.PictureFileParent_DeletePictureFiles(new List<PictureFile>{GetPictureFile(args[1])}, GetPictureFileParent(args[0]));
		}
	}
}
