/*
 * Sets a file's rating through the executor. Unlike PictureFile_SetRatingAndWrite, it calls the
 * plain SetRating method.
 */
using System.Collections.Generic;
using uStorage.Data;
namespace uStorage.Command
{
	
	public class PictureFile_SetRating:BaseCommand
	{
		public PictureFile_SetRating(Data.PictureFile file, int rating):base(null)
		{
			args=new List<object>{file.ObjID,rating};
		}
		
		internal override void ExecuteCore()
		{
			executor.PictureFile_SetRating(GetPictureFile(args[0]),(int)args[1]);
		}
	}
}
