/*
 * Unlinks one file from every parent that is an Event or an Album, scanning PictureFileLinks for
 * links whose Key.A is the file's ID.
 */
using System.Collections.Generic;
using uStorage;
using uStorage.Data;
using System.Linq;
namespace uStorage.Command
{
	public class PictureFile_RemoveParents:BaseCommand
	{
		public PictureFile_RemoveParents(Data.PictureFile file):base(null)
		{
			args=new List<object>{file.ObjID};
		}
		
		internal override void ExecuteCore()
		{
			var file = this.GetPictureFile(args[0]);

			var all = executor.Library.Index.PictureFileLinks.Where(a => a.Key.A == file.ObjID).ToList();
			List<Link_PictureFile_To_Parent> toDel = new List<Link_PictureFile_To_Parent>();
			// Matching links are collected here and deleted only after the loop. Links to other
			// object types stay in place.
			foreach (var a in all)
			{
				var obj = executor.Obj(a.Key.B);
				if (obj is Event || obj is Album)
				{
					toDel.Add(a.Key);
				}
			}
			toDel.ForEach(a => executor.DeleteLink(a));
		}
	}
}
