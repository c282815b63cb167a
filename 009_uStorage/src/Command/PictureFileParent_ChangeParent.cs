using System.Collections.Generic;
using uStorage.Data;
namespace uStorage.Command
{
	
	public class PictureFileParent_ChangeParent : BaseCommand
	{
		public PictureFileParent_ChangeParent(Data.PictureFileParent destination, Data.PictureFile file, Data.PictureFileParent source):base(null)
		{
			p = new List<object>{ destination.ObjID, file.ObjID, source.ObjID };
		}
		internal override void __proc()
		{
			// Detaches the file from the source first, then adds it to the destination; the source
			// ID sits at index 2.
			storage.PictureFileParent_AttachPictureFile(new List<PictureFile>{get<PictureFile>(1)},get<PictureFileParent>(2));
			storage.PictureFileParent_AddPictureFile(get<PictureFile>(1),get<PictureFileParent>(0));
		}
	}
}
