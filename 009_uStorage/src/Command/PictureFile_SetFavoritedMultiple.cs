using System.Collections.Generic;
using uStorage;
using uStorage.Data;
namespace uStorage.Command
{
	public class PictureFile_SetFavoritedMultiple: BaseCommand
	{
		public PictureFile_SetFavoritedMultiple(List<Data.PictureFile> files, bool tagged):base(null)
		{
			p=new List<object>{getObjIds(files), tagged};
		}
		
		internal override void __proc()
		{
			var files=get<List<PictureFile>>(0);
			foreach(var file in files)
			{
				// Changes each file in memory only; one TagUpdate call afterwards applies them
				// all.
				storage.PictureFile_SetTaggedMemoryOnly(file, (bool)p[1]);
			}
			storage.PictureFile_TagUpdate();
		}
	}
}
