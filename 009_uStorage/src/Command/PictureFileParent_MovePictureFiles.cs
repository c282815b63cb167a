using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
	
	public class PictureFileParent_MovePictureFiles:BaseCommand
	{
		public PictureFileParent_MovePictureFiles(Data.PictureFileParent destination, List<PictureFile> files, Data.PictureFileParent source):base(null)
		{
			p =new List<object>{
				destination.ObjID,getObjIds(files),source.ObjID
			};
		}
		
		internal override void __proc()
		{
			// Resolves the ID list once; the source and destination are looked up again for each
			// file.
			var files=get<List<PictureFile>>(1);
			foreach(var file in files)
			{
				 // Each file moves on its own, so an empty list does nothing.
				 storage.PictureFileParent_MovePictureFile(file,get<PictureFileParent>(2),get<PictureFileParent>(0));
			}
		}
	}
}
