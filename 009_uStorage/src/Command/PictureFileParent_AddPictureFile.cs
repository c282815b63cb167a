using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
	
	public class PictureFileParent_AddPictureFile :BaseCommand
	{
		public PictureFileParent_AddPictureFile(Data.PictureFileParent parent, Data.PictureFile file):base(null)
		{
			p =new List<object>{
				parent.ObjID,file.ObjID
			};
		}
		
		internal override void __proc()
		{
			storage.PictureFileParent_AddPictureFile(get<PictureFile>(1),get<PictureFileParent>(0));
		}
	}
}
