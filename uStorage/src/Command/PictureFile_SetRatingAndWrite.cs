/*
 * Sets a file's rating through the executor's PictureFile_SetRatingAndWrite, with the file
 * resolved from its stored ID at execution.
 */
using uStorage.Data;
using System.Collections.Generic;
namespace uStorage.Command
{
	public class PictureFile_SetRatingAndWrite:BaseCommand
	{
		public PictureFile_SetRatingAndWrite(Data.PictureFile file, int rating):base(null)
		{
			args=new List<object>{file.ObjID,rating};
		}
		internal override void ExecuteCore()
		{
			executor.PictureFile_SetRatingAndWrite(GetPictureFile(args[0]), (int)args[1]);
		}
	}
}
