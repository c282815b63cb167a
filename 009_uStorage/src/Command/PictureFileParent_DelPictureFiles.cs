using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
	public class PictureFileParent_DelPictureFiles : BaseCommand
	{
		public PictureFileParent_DelPictureFiles(List<PictureFile> list, Data.PictureFileParent parent):base(null)
		{
			p=new List<object>{
				getObjIds(list),parent.ObjID
			};
		}
		
		internal override void __proc()
		{
			// The ID list sits at index 0 and the parent at index 1, the reverse of most other
			// commands.
			storage.PictureFileParent_AttachPictureFile(get<List<PictureFile>>(0),get<PictureFileParent>(1));
		}
	}
}
