/*
 * Asynchronous file system contracts. A file system and its file manager each look up a file,
 * folder or item by path, and list a folder's files, folders or items. Each item knows its name,
 * path, parent folder and owning file system.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Calretec.FileSystem
{
    /// <summary>
    /// The [Flags] attribute lets File | Folder (value 3) stand for both kinds, with None as zero.
    /// </summary>
    [Flags]
    public enum FileSystemItemTypes
    {
        None = 0,
        File = 1,
        Folder = 2,
    }

    public interface IFileManager
    {
        Task<IFileInfo> GetFileAsync(string path);
        Task<IDirectoryInfo> GetFolderAsync(string path);
        Task<IFileSystemItemInfo> GetItemAsync(string path);
        Task<IList<IFileInfo>> GetFilesAsync(string path);
        Task<IList<IDirectoryInfo>> GetFoldersAsync(string path);
        /// <summary>
        /// By default the listing starts at index 0 with uint.MaxValue as the limit. A caller pages
        /// by passing both values: for example, 50 and 25 ask for items 50 through 74.
        /// </summary>
        Task<IList<IFileSystemItemInfo>> GetItemsAsync(string path, uint startIndex = 0u, uint maxItemsToRetrieve = uint.MaxValue);
    }

    public interface IFileSystem
    {
        IFileManager FileManager { get; }

        Task<IFileInfo> GetFileAsync(string path);
        Task<IDirectoryInfo> GetFolderAsync(string path);
        Task<IFileSystemItemInfo> GetItemAsync(string path);
        Task<IList<IFileInfo>> GetFilesAsync(string path);
        Task<IList<IDirectoryInfo>> GetFoldersAsync(string path);
        Task<IList<IFileSystemItemInfo>> GetItemsAsync(string path, uint startIndex = 0u, uint maxItemsToRetrieve = uint.MaxValue);
    }

    public interface IFileSystemItemInfo
    {
        IFileSystem FileSystem { get; }
        IDirectoryInfo Parent { get; }
        string Name { get; }
        string Path { get; }
    }
}
