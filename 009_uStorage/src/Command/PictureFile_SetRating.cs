using System.Collections.Generic;
using uStorage.Data;
namespace uStorage.Command
{
	
	public class PictureFile_SetRating:BaseCommand
	{
		public PictureFile_SetRating(Data.PictureFile file, int rating):base(null)
		{
			p=new List<object>{file.ObjID,rating};
		}
		
		internal override void __proc()
		{
			// The rating is stored boxed and unboxed to int.
			storage.PictureFile_SetRating(get<PictureFile>(0),(int)p[1]);
		}
	}
}
