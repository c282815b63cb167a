using System.Collections.Generic;
using uStorage.Data;
using uStorage.Data.Albums;
namespace uStorage.Command
{
	
	public class PictureFileParent_SetCover: BaseCommand
	{
		public PictureFileParent_SetCover(AlbumBase target, PictureFile cover):base(null)
		{
			p = new List<object>{ target.ObjID, cover.ObjID };
		}
		
		internal override void __proc()
		{
			// Looks up the target without a type; any object that is not a PictureFileParent
			// leaves the cover unchanged.
			var target=storage.Obj((int)p[0]);
			if(target is PictureFileParent)
				storage.Thumbnails_PictureFileParentUpdateWithFile(target as PictureFileParent,get<PictureFile>(1));
		}
	}
}
