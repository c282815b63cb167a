using System.Collections.Generic;
using uStorage;
using uStorage.Data;
using uStorage.Data.Filters;

namespace uStorage.Command
{
	public class PictureFile_CaptionDescription:BaseCommand
	{
		public PictureFile_CaptionDescription(List<PictureFile> files, string caption, string description):base(null)
		{
			// Keeps the file objects themselves, not their IDs.
			p=new List<object>{files, caption, description};
		}
		
		internal override void __proc()
		{
			
			// A null or non-string caption or description reaches the storage call as null.
			storage.PictureFile_SetCaptionDescription(p[0] as List<PictureFile>, p[1] as string, p[2] as string);
		}
	}
}
