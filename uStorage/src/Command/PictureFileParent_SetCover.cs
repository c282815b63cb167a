/*
 * Sets an album's cover from a file. Execution looks up the stored target ID and updates its
 * thumbnail only if that object is a PictureFileParent; otherwise nothing happens.
 */
using System.Collections.Generic;
using uStorage.Data;
using uStorage.Data.Albums;
namespace uStorage.Command
{
	
	public class PictureFileParent_SetCover: BaseCommand
	{
		public PictureFileParent_SetCover(AlbumBase target, PictureFile cover):base(null)
		{
			args=new List<object>{ target.ObjID, cover.ObjID };
		}
		
		internal override void ExecuteCore()
		{
			var target=executor.Obj((int)args[0]);
			if(target is PictureFileParent)
				executor.Thumbnails_PictureFileParentUpdateWithFile(target as PictureFileParent,GetPictureFile(args[1]));
		}
	}
}
