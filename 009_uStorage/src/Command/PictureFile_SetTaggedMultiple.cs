using System.Collections.Generic;
using uStorage.Data;
namespace uStorage.Command
{
	
	public class PictureFile_SetTaggedMultiple: BaseCommand
	{
		public PictureFile_SetTaggedMultiple(List<Data.PictureFile> files, bool tagged):base(null)
		{
			p=new List<object>{getObjIds(files), tagged};
		}
		
		internal override void __proc()
		{
			var files=get<List<PictureFile>>(0);
			foreach(var file in files)
			{
				// Sets each tag first, then one TagUpdate call covers the whole batch.
				storage.PictureFile_SetTag(file, (bool)p[1]);
			}
			storage.PictureFile_TagUpdate();
		}
	}
}
