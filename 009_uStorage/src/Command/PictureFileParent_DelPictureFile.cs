using System.Collections.Generic;
using uStorage.Data;
namespace uStorage.Command
{
	
	public class PictureFileParent_DelPictureFile :BaseCommand
	{
		public PictureFileParent_DelPictureFile(Data.PictureFileParent parent, PictureFile file ):base(null)
		{
			p =new List<object>{
				parent.ObjID,file.ObjID
			};
		}
		
		internal override void __proc()
		{
			// Removing one file uses the attach call with a one-item list for this parent.
			storage.PictureFileParent_AttachPictureFile(new List<PictureFile>{get<PictureFile>(1)}, get<PictureFileParent>(0));
		}
	}
}
