/*
 * Rewrites a file's thumbnail and metadata from a prepared FileImportResult, passing its metadata,
 * video metadata, memory stream and face chips to the executor.
 */
using System.Collections.Generic;
using uStorage;
using uCoreServices;
using uCoreServices.FAL;
using uCoreServices.BusinessLogic;
using uStorage.Data;

namespace uStorage.Command
{
	public class PictureFile_RecreateThumbAndMetadata:BaseCommand
	{
		public PictureFile_RecreateThumbAndMetadata(Data.PictureFile file, FileInfoExt fileInfo, FileImportResult import) : base(null)
		{
			args=new List<object>{ file.ObjID, fileInfo, import };
		}
		internal override void ExecuteCore()
		{
			PictureFile file = null;
			FileImportResult import = (FileImportResult)args[2];
			// A failed lookup of the stored ID is swallowed and leaves file null, so the command
			// does nothing for a file it can no longer resolve.
			try { file = GetPictureFile(args[0]); } catch { }
			if (file != null)
				executor.PictureFile_WriteThumbAndMetadata(file, (FileInfoExt)args[1], true, import.Metadata, import.VideoMetadata, import.MemoryStream,import.FaceChips);
		}
	}
}
