/*
 * Matches links by file ID in Key.A and resolves Key.B to decide whether to keep the link.
 */
using System;
using System.Collections.Generic;
using uStorage;
using uStorage.Data;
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
			// The enumerable is stored as given and is only enumerated at execution.
			args=new List<object>{files};
		}
		
		internal override void ExecuteCore()
		{
			// The file IDs go into a set, so each link in the scan needs only one lookup.
			var files=new HashSet<int>((args[0] as IEnumerable<PictureFile>).Select(a=>a.ObjID));
			// ToArray takes a snapshot of the matching links first, so DeleteLink does not change
			// PictureFileLinks while it is still being enumerated.
			executor.Library.Index.PictureFileLinks.Where(a => files.Contains(a.Key.A) && executor.Obj(a.Key.B) is not Event).ToArray().ForEach(a => executor.DeleteLink(a.Key));
		}
	}
}
