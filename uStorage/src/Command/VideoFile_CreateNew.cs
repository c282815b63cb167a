/*
 * Builds a new VideoFile through Fabric and initialises it from the given file information, then
 * returns it through returnValue. The executor is not used.
 */
using System.Collections.Generic;
using uCoreServices;
using uCoreServices.FAL;
using uStorage.Data;

namespace uStorage.Command
{
    public class VideoFile_CreateNew : CommandWithReturnValue<VideoFile>
    {
        public VideoFile_CreateNew(FileInfoExt fileInfo) : base(null)
        {
            args = new List<object>() { fileInfo };
        }
        internal override void ExecuteCore()
        {
            returnValue = (VideoFile)Fabric.ConstructVideoFile().Init(args[0] as FileInfoExt);
        }
    }
}
