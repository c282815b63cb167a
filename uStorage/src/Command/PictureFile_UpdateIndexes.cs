/*
 * Updates a file from new general metadata. Execution resolves the file by ID, builds a
 * FileInfoExt for its path and passes both to PictureFile_UpdateFromSidecar.
 */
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
			args=new List<object>{target.ObjID, newMetadata};
		}
		internal override void ExecuteCore()
		{
			executor.PictureFile_UpdateFromSidecar(GetPictureFile(args[0]),new FileInfoExt(GetPictureFile(args[0]).FullFilePath),args[1] as MetaData_GeneralItem);
		}
	}
}
