/*
 * Abstract directory entry that passes its file system and path to FileSystemInfo.
 */
using System;

namespace Calretec.FileSystem
{
    public abstract class DirectoryInfo : FileSystemInfo, IDirectoryInfo
    {

        public DirectoryInfo(IFileSystem fileSystem, String fileSystemPath)
            :base(fileSystem, fileSystemPath)
        {
        }
    }
}
