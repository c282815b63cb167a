using System;
using System.Collections.Generic;
using uStorage;
using uStorage.Data;
using uStorage.Asynch;
using System.Linq;
namespace uStorage.Command
{
	public class PictureFile_DeleteNotExisting : CommandWithReturnValue<int>
	{
		public PictureFile_DeleteNotExisting():base(null)
		{
		}
		
		internal override void __proc()
		{
			// Takes all files before the delete, so the parent lookup below also reaches the
			// events of the removed files.
			var lib=storage.Library.GetAllFiles().ToList();
			var list=new HashSet<int>();//for persons//Cluster id
			var faces=storage.Faces_GetClusters(false,false);//for persons//Cluster id
			returnValue=0;
			// Only files whose Exists is false get purged; their number is returned.
			var files=lib.Where(file=>!file.Exists).ToList();
			returnValue=files.Count;
			storage.PictureFileParent_BulkDeletePictureFile(files);
			storage.Image_DeleteCacheForFiles(files, false, true);
			foreach(var file in files)
			{
				foreach(var ojebct in file.MetaDataArray.Faces)
				{
					// Adds each removed face position to its matching clusters before the refresh.
					faces.Where(p=>p.testID(file.ObjID,ojebct.FaceObjectId)).ForEach(a=>a.FacePositionsReference.Add(ojebct.FaceObjectPosition.File));
					if(!list.Contains(ojebct.FaceObjectId))//for persons//Cluster id
						list.Add(ojebct.FaceObjectId);//for persons//Cluster id
				}
			}
			storage.Faces_Refresh();//refresh faces//For persons
			storage.ResetCache();

			// Recomputes cover and dates for every Event in the whole library, not just the
			// affected ones.
			storage.PictureFileParent_BulkGetParents(lib)
				.Distinct().Select(storage.Obj)
				.Where(a=>a.ObjType==uCore.ObjTypes.Event).ForEach(a => storage.Thumbnails_EventCoverAndDates((Event)a));

			// Keys of the files left after the purge; first paths whose file is no longer present
			// are dropped.
			var existing=storage.Library.PictureFiles.AsParallel().Select(a=>a.Key).ToHashSet();
			storage.Library.GetFirstPaths().ForEach(a=>storage.FirstPath_DeleteIfAffected(a, existing));
		}
	}
}
