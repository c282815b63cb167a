/*
 * Stores a file ID and a DateTime, then has the executor set that file's creation time.
 */
using System;
using System.Collections.Generic;
using uStorage.Data;
namespace uStorage.Command
{
	
	public class PictureFile_SetCreationTime:BaseCommand
	{
		public PictureFile_SetCreationTime(Data.PictureFile file, DateTime time):base(null)
		{
			args=new List<object>{file.ObjID,time};
		}
		internal override void ExecuteCore()
		{
			executor.PictureFile_SetCreationTime(GetPictureFile(args[0]),(DateTime)args[1]);
		}
	}
}
