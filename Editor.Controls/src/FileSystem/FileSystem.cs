using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Calretec.FileSystem
{
    /// <summary>
    /// Base class for a single source registered in a FileManager under a volume name.
    /// </summary>
    public abstract class FileSystem : IFileSystem
    {
        /// <summary>
        /// Specifies the maximum length of particular path.
        /// </summary>
        public const int MAX_PATH = 260;

        /// <summary>
        /// Specifies the maximum length of directory name .
        /// </summary>
        public const int MAX_DIRECTORY_PATH = 248;
     
        /// <summary>
        /// Provides a platform-specific separator character used to separate directory levels in a path string that reflects a hierarchical file system organization.
        /// </summary>
        public static readonly char DirectorySeparatorChar = '\\';

        /// <summary>
        /// Provides a platform-specific alternate character used to separate directory levels in a path string that reflects a hierarchical file system organization.
        /// </summary>
        public static readonly char AltDirectorySeparatorChar = '/';

        /// <summary>
        /// Provides a platform-specific volume separator character.
        /// </summary>
        public static readonly char VolumeSeparatorChar = ':';

        /// <summary>
        /// The back reference to the owning manager is held as given. It may be null.
        /// </summary>
        private IFileManager _fileManager;

        public FileSystem(IFileManager fileManager)
        {
            _fileManager = fileManager;
        }

        #region IFileSystem Members

        public IFileManager FileManager
        {
            get { return _fileManager; }
        }

        public Task<IFileInfo> GetFileAsync(string path)
        {
            throw new NotImplementedException();
        }

        public Task<IList<IFileInfo>> GetFilesAsync(string path)
        {
            throw new NotImplementedException();
        }

        public Task<IDirectoryInfo> GetFolderAsync(string path)
        {
            throw new NotImplementedException();
        }

        public Task<IList<IDirectoryInfo>> GetFoldersAsync(string path)
        {
            throw new NotImplementedException();
        }

        public Task<IFileSystemItemInfo> GetItemAsync(string path)
        {
            throw new NotImplementedException();
        }

        public Task<IList<IFileSystemItemInfo>> GetItemsAsync(string path, uint startIndex = 0, uint maxItemsToRetrieve = uint.MaxValue)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
