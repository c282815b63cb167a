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
			p=new List<object>{fileInfo};
		}
		
		internal override void __proc()
		{
			// Builds a new file from the file info and returns it.
			var t=Fabric.ConstructPictureFile().Init(p[0] as FileInfoExt);
			returnValue=t;
		}
	}
}
