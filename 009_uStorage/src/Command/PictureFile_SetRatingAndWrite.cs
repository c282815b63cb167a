using uStorage.Data;
using System.Collections.Generic;
namespace uStorage.Command
{
	public class PictureFile_SetRatingAndWrite:BaseCommand
	{
		public PictureFile_SetRatingAndWrite(Data.PictureFile file, int rating):base(null)
		{
			p=new List<object>{file.ObjID,rating};
		}
		internal override void __proc()
		{
			// Hands the rating to the storage call that also writes it.
			storage.PictureFile_SetRatingAndWrite(get<PictureFile>(0), (int)p[1]);
		}
	}
}
