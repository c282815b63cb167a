/*
 * Removes files from the library by ID. It bulk-deletes them from their parents and the image
 * cache, then records the files on the face clusters that hold them. It then refreshes faces and
 * the cache, and finally recomputes the covers and dates of the events the files belonged to.
 */
using uStorage.Data;
using System.Collections.Generic;
using System.Linq;
namespace uStorage.Command
{

	public class PictureFile_DeleteFromDB : BaseCommand
	{
		public PictureFile_DeleteFromDB(List<PictureFile> list):base(null)
		{
			args=new List<object>{ ToIDs(list) };
		}

		internal override void ExecuteCore()
		{
			var files=ToPictureFiles((List<int>)args[0]);
			var list=new HashSet<int>();//for persons//Cluster id
			var faces=executor.Faces_GetClusters(false,false);//for persons//Cluster id
			// This runs before the bulk delete below, and its result feeds the Event cover and
			// date refresh at the end.
			var parents=executor.PictureFileParent_BulkGetParents(files);
			executor.PictureFileParent_BulkDeletePictureFile(files);
			executor.Image_DeleteCacheForFiles(files, false, true);
			foreach(var file in files)
			{
				foreach(var face in file.MetaDataArray.Faces)
				{
					// Every cluster that holds this face of this file gets the file's ID added to
					// its FacePositionsReference.
					faces.Where(p=>p.HasFace(file.ObjID,face.FaceObjectId)).ForEach(a=>a.FacePositionsReference.Add(file.ObjID));
					if(!list.Contains(face.FaceObjectId))//for persons//Cluster id
						list.Add(face.FaceObjectId);//for persons//Cluster id
				}
			}
			executor.Faces_Refresh();//refresh faces//For persons
			executor.ResetCache();
			// Each distinct parent that resolves to an Event gets its cover and dates recomputed,
			// after the cache reset.
			parents.Distinct().Select(a=>executor.Obj(a)).Where(a=>a is Event).ForEach(a => executor.Thumbnails_EventCoverAndDates((Event)a));
		}
	}
}
