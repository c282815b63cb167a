/*
 * Abstract file entry that hands its file system and path to FileSystemInfo.
 */
using System;

namespace Calretec.FileSystem
{
    public abstract class FileInfo : FileSystemInfo, IFileInfo
    {

        public FileInfo(IFileSystem fileSystem, String fileSystemPath)
            :base(fileSystem, fileSystemPath)
        {
        }
    }
}
