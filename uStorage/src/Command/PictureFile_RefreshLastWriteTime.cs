/*
 * Looks up a file by ID and reloads its time attributes from the file at its own FullFilePath.
 */
using System.Collections.Generic;
using uStorage.Data;
namespace uStorage.Command
{
	
	public class PictureFile_RefreshLastWriteTime : BaseCommand
	{
		public PictureFile_RefreshLastWriteTime(PictureFile file):base(null)
		{
			args=new List<object>{file.ObjID};
		}
		
		internal override void ExecuteCore()
		{
			var file=GetPictureFile(args[0]);
			file.SetFileTimeAttributes(file.FullFilePath);
		}
	}
}
