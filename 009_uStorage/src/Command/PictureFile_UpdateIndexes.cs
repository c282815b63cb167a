using System.Collections.Generic;
using uStorage.Data;
using uCoreServices.FAL;
using uCoreServices;
using GraphicProcessor;

namespace uStorage.Command
{
	public class PictureFile_UpdateIndexes : BaseCommand
	{
		public PictureFile_UpdateIndexes(PictureFile target, MetaData_GeneralItem newMetadata) : base(null)
		{
			p=new List<object>{target.ObjID, newMetadata};
		}
		internal override void __proc()
		{
			// Builds fresh file info from the current path so the index uses the file as it is on
			// disk.
			storage.PictureFile_UpdataIndexes(get<PictureFile>(0),new FileInfoExt(get<PictureFile>(0).FullFilePath),p[1] as MetaData_GeneralItem);
		}
	}
}
