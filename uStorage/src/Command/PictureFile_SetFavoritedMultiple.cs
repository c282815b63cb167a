/*
 * Sets the favourite flag on many files in memory, resolving them by ID. It calls
 * PictureFile_TagUpdate once after the whole loop rather than once per file.
 */
using System.Collections.Generic;
using uStorage;
using uStorage.Data;
namespace uStorage.Command
{
	public class PictureFile_SetFavoritedMultiple: BaseCommand
	{
		public PictureFile_SetFavoritedMultiple(List<Data.PictureFile> files, bool tagged):base(null)
		{
			args=new List<object>{ToIDs(files), tagged};
		}
		
		internal override void ExecuteCore()
		{
			var files=ToPictureFiles((List<int>)args[0]);
			foreach(var file in files)
			{
				executor.PictureFile_SetFavoritedMemoryOnly(file, (bool)args[1]);
			}
			executor.PictureFile_TagUpdate();
		}
	}
}
