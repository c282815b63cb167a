/*
 * Builds a new PictureFile from file information through the Fabric factory and returns it as the
 * command's result.
 */
using uStorage.Data;
using System.Collections.Generic;
using uCoreServices.FAL;
using uCoreServices;
namespace uStorage.Command
{
	
	public class PictureFile_CreateNew: CommandWithReturnValue<PictureFile>
	{
		public PictureFile_CreateNew(FileInfoExt fileInfo):base(null)
		{
			args=new List<object>{fileInfo};
		}
		
		internal override void ExecuteCore()
		{
			returnValue=Fabric.ConstructPictureFile().Init(args[0] as FileInfoExt);
		}
	}
}
