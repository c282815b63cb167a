/*
 * Applies one caption and one description to a list of files in a single executor call.
 */
using System.Collections.Generic;
using uStorage;
using uStorage.Data;

namespace uStorage.Command
{
	public class PictureFile_CaptionDescription:BaseCommand
	{
		public PictureFile_CaptionDescription(List<PictureFile> files, string caption, string description):base(null)
		{
			// Unlike most commands here, it stores the file objects themselves, not their IDs.
			args=new List<object>{files, caption, description};
		}
		
		internal override void ExecuteCore()
		{
			
			executor.PictureFile_SetCaptionDescription(args[0] as List<PictureFile>, args[1] as string, args[2] as string);
		}
	}
}
