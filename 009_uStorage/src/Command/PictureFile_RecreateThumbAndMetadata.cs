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
			p = new List<object>{ file.ObjID, fileInfo, import };
		}
		internal override void __proc()
		{
			PictureFile file = null;
			// Casts with no null check; a null import result would throw when it is used.
			FileImportResult import = (FileImportResult)p[2];
			// If the file cannot be resolved, the exception is swallowed and nothing is updated.
			try { file = get<Data.PictureFile>(0); } catch { }
			if (file != null)
				storage.PictureFile_UpdataIndexes(file, (FileInfoExt)p[1], true, import.Metadata, import.VideoMetadata, import.MemoryStream,import.FaceChips);
		}
	}
}
