/*
 * Finds library files whose FullFilePath no longer exists on disk and removes them the same way
 * PictureFile_DeleteFromDB does. It returns how many were removed. It then refreshes event covers
 * and lets each first path check itself against the remaining index.
 */
using System;
using System.Collections.Generic;
using uStorage;
using uStorage.Data;
using System.Linq;
namespace uStorage.Command
{
	public class PictureFile_DeleteNotExisting : CommandWithReturnValue<int>
	{
		public PictureFile_DeleteNotExisting():base(null)
		{
		}
		
		internal override void ExecuteCore()
		{
			var lib=executor.GetAllFiles().ToList();
			var list=new HashSet<int>();//for persons//Cluster id
			var faces=executor.Faces_GetClusters(false,false);//for persons//Cluster id
			returnValue=0;
			// For example, with 100 library files of which 3 are missing on disk, this list holds
			// 3 and the command returns 3.
			var files=lib.Where(file=>!File.Exists(file.FullFilePath)).ToList();
			returnValue=files.Count;
			executor.PictureFileParent_BulkDeletePictureFile(files);
			executor.Image_DeleteCacheForFiles(files, false, true);
			foreach(var file in files)
			{
				foreach(var face in file.MetaDataArray.Faces)
				{
					faces.Where(p=>p.HasFace(file.ObjID,face.FaceObjectId)).ForEach(a=>a.FacePositionsReference.Add(file.ObjID));
					if(!list.Contains(face.FaceObjectId))//for persons//Cluster id
						list.Add(face.FaceObjectId);//for persons//Cluster id
				}
			}
			executor.Faces_Refresh();//refresh faces//For persons
			executor.ResetCache();

			// Parents are gathered for the whole library list after the deletion, not only for the
			// removed files.
			executor.PictureFileParent_BulkGetParents(lib)
				.Distinct().Select(executor.Obj)
				.Where(a=>a is Event).ForEach(a => executor.Thumbnails_EventCoverAndDates((Event)a));

			// Keys of the PictureFiles still in the index are collected into a set, and each first
			// path is checked against that set through FirstPath_DeleteIfAffected.
			var existing=executor.Library.Index.PictureFiles.AsParallel().Select(a=>a.Key).ToHashSet();
			executor.Library.Index.GetFirstPaths().ForEach(a=>executor.FirstPath_DeleteIfAffected(a, existing));
		}
	}
}
