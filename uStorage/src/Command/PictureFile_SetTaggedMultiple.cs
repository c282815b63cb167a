/*
 * Sets or clears the tag on many files with one PictureFile_SetTag call each, then runs
 * PictureFile_TagUpdate once after the loop.
 */
using System.Collections.Generic;
using uStorage.Data;
namespace uStorage.Command
{
	
	public class PictureFile_SetTaggedMultiple: BaseCommand
	{
		public PictureFile_SetTaggedMultiple(List<Data.PictureFile> files, bool tagged):base(null)
		{
			args=new List<object>{ToIDs(files), tagged};
		}
		
		internal override void ExecuteCore()
		{
			var files=ToPictureFiles((List<int>)args[0]);
			foreach(var file in files)
			{
				executor.PictureFile_SetTag(file, (bool)args[1]);
			}
			executor.PictureFile_TagUpdate();
		}
	}
}
