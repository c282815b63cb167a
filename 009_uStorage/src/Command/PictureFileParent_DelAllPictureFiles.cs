using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
	public class PictureFileParent_DelAllPictureFiles :BaseCommand
	{
		public PictureFileParent_DelAllPictureFiles(Data.PictureFileParent parent):base(null)
		{
			p = new List<object>{parent.ObjID};
		}
		
		internal override void __proc()
		{
			// Passes only the parent, so every picture in it is removed.
			storage.PictureFileParent_DeletePictureFile(get<PictureFileParent>(0));
		}
	}
}
