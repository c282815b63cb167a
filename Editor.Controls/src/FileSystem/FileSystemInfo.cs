/*
 * Holds the owning file system and the item's path as given, and derives Name from that path on
 * each read.
 */
using System;

using Calretec.Helpers;

namespace Calretec.FileSystem
{
    public abstract class FileSystemInfo : IFileSystemItemInfo
    {
        private IFileSystem _fileSystem;
        private string _path;

        public FileSystemInfo(IFileSystem fileSystem, String fileSystemPath)
        {
            _fileSystem = fileSystem;
            _path = fileSystemPath;
        }

        #region IFileSystemItemInfo Members

        public IFileSystem FileSystem
        {
            get { return _fileSystem; }
        }

        public IDirectoryInfo Parent
        {
            get { throw new NotImplementedException(); }
        }

        public string Name
        {
            // GetFileName returns the text after the last '\', '/' or ':', so "docs:a\b.txt" gives
            // "b.txt". It throws if the path contains illegal characters.
            get { return FileHelper.GetFileName(_path); }
        }

        public string Path
        {
            get { return _path; }
        }
        #endregion
    }
}
