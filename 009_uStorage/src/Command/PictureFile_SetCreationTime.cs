using System;
using System.Collections.Generic;
using uStorage.Data;
namespace uStorage.Command
{
	
	public class PictureFile_SetCreationTime:BaseCommand
	{
		public PictureFile_SetCreationTime(Data.PictureFile file, DateTime time):base(null)
		{
			p=new List<object>{file.ObjID,time};
		}
		internal override void __proc()
		{
			// The time is unboxed with a cast, so it must be stored as a DateTime.
			storage.PictureFile_SetCreationTime(get<PictureFile>(0),(DateTime)p[1]);
		}
	}
}
