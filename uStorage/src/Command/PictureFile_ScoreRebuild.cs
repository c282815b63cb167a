/*
 * Recomputes AI ratings for a list of files and stores them silently, processing up to ten files
 * at a time in parallel.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using uStorage.Data;
namespace uStorage.Command
{
	public class PictureFile_ScoreRebuild:BaseCommand
	{
		public PictureFile_ScoreRebuild(List<Data.PictureFile> files):base(null)
		{
			args=new List<object>{files};
		}
		
		internal override void ExecuteCore()
		{
			var files=args[0] as List<Data.PictureFile>;
			Parallel.ForEach(files, new ParallelOptions(){ MaxDegreeOfParallelism=10 }, file=>
			{
				// Files whose AI_Network is 0 are skipped and not rated.
				if(file.AI_Network==0) return;
				executor.PictureFile_SetScoreSilent(file,executor.PictureFile_PerformRating(file));
			});
		}
	}
}
