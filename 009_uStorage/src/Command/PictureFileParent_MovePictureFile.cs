using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
	
	public class PictureFileParent_MovePictureFile : BaseCommand
	{
		public PictureFileParent_MovePictureFile(Data.PictureFileParent destination, PictureFile file, Data.PictureFileParent source):base(null)
		{
			p = new List<object>{ destination.ObjID, file.ObjID, source.ObjID };
		}

		internal override void __proc()
		{
			// The file goes from source (index 2) to destination (index 0).
			storage.PictureFileParent_MovePictureFile(get<PictureFile>(1),get<PictureFileParent>(2),get<PictureFileParent>(0));
		}
	}
}
