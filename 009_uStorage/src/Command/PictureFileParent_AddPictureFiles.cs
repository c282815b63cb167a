using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
	
	public class PictureFileParent_AddPictureFiles:BaseCommand
	{
		public PictureFileParent_AddPictureFiles(Data.PictureFileParent parent, List<PictureFile> files):base(null)
		{
			// The files are stored as an ID list and turned back into PictureFile objects by get
			// when the command runs.
			p=new List<object>{parent.ObjID, getObjIds(files)};
		}
		
		internal override void __proc()
		{
			storage.PictureFileParent_AddPictureFiles(get<List<PictureFile>>(1),get<PictureFileParent>(0));
		}
	}
}
