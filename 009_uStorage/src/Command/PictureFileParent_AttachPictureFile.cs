using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
	
	public class PictureFileParent_AttachPictureFile:BaseCommand
	{
		public PictureFileParent_AttachPictureFile(PictureFileParent parent, PictureFile file):base(null)
		{
			p =new List<object>{
				parent.ObjID,file.ObjID
			};
		}
		
		internal override void __proc()
		{
			// Takes the parent ID from index 0 and the file ID from index 1, the same as
			// AddPictureFile.
			storage.PictureFileParent_AttachPictureFile(get<PictureFile>(1),get<PictureFileParent>(0));
		}
	}
}
