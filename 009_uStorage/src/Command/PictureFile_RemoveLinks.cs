using System;
using System.Collections.Generic;
using uStorage;
using uStorage.Data;
using uStorage.Data.Filters;
using System.Linq;
namespace uStorage.Command
{
	
	/// <summary>
	/// Removes all links between PictureFiles and Albums excluding Events.
	/// </summary>
	public class PictureFile_RemoveLinks:BaseCommand
	{
		public PictureFile_RemoveLinks(IEnumerable<PictureFile> files):base(null)
		{
			p=new List<object>{files};
		}
		
		internal override void __proc()
		{
			// A set of file IDs, so the Contains check for each link costs a constant time.
			var files=new HashSet<int>((p[0] as IEnumerable<PictureFile>).Select(a=>a.ObjID));
			// Copies to an array first so the link collection is not changed while it is being
			// walked.
			storage.Library.Link_PictureFile_To_Parent.Where(a => files.Contains(a.Key.A) && storage.Obj(a.Key.B).ObjType != uCore.ObjTypes.Event).ToArray().ForEach(a => Data.Link_PictureFile_To_Parent.Delete(a.Key));
		}
	}
}
