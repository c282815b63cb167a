using System.Collections.Generic;
using uStorage;
using uStorage.Data;
using uStorage.Data.Filters;
using System.Linq;
namespace uStorage.Command
{
	public class PictureFile_RemoveParents:BaseCommand
	{
		public PictureFile_RemoveParents(Data.PictureFile file):base(null)
		{
			p=new List<object>{file.ObjID};
		}
		
		internal override void __proc()
		{
			var file = this.get<PictureFile>(0);

			var all = storage.Library.Link_PictureFile_To_Parent.Where(a => a.Key.A == file.ObjID).ToList();
			// Links are gathered and deleted after the loop, so the collection is not changed
			// during the walk.
			List<Link_PictureFile_To_Parent> toDel = new List<Link_PictureFile_To_Parent>();
			foreach (var a in all)
			{
				var obj = storage.Obj(a.Key.B);
				// Only Event and Album parents are unlinked; other parent types keep their link.
				if (obj is Event || obj is Album)
				{
					toDel.Add(a.Key);
				}
			}
			toDel.ForEach(a => Data.Link_PictureFile_To_Parent.Delete(a));
		}
	}
}
