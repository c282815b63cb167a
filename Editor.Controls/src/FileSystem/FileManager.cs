/*
 * Maps assign names to lists of file systems and answers item queries for paths of the form
 * "name:path". Add appends a file system under a name and creates the list on first use, so
 * several file systems can share one name. GetItemsAsync splits the path at the volume separator
 * and asks every file system under that name for the items at the inner path. It then joins their
 * results in registration order. An unregistered name yields an empty list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Calretec.Common;
using Calretec.Helpers;

namespace Calretec.FileSystem
{
    public class FileManager : IFileManager
    {
        /// <summary>
        /// Keys use the default string comparer, so names are case-sensitive. Each list keeps file
        /// systems in the order Add received them.
        /// </summary>
        private Dictionary<string, List<IFileSystem>> _fileSystems = new Dictionary<string,List<IFileSystem>>();

        public FileManager()
        {
        }

        public void Add(string assignName, IFileSystem fileSystem)
        {
            Guard.CheckStringForNullOrEmpty(assignName, "assignName", false);

            List<IFileSystem> items;
            // The first registration under a name creates its list, and later ones append to it.
            if (!_fileSystems.TryGetValue(assignName, out items))
            {
                items = new List<IFileSystem>();
                _fileSystems.Add(assignName, items);
            }

            // Duplicates are not checked, so a file system added twice under one name is queried
            // twice.
            items.Add(fileSystem);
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
            Guard.CheckStringForNullOrEmpty(path, "path", false);
            Guard.CheckForOutOfRange(maxItemsToRetrieve, "maxItemsToRetrieve", 1);

            string fileSystemName;
            string fileSystemPath;

            // If we are in root?
            if (!GetFileSystemComponents(path, out fileSystemName, out fileSystemPath))
            {
                // GetFileSystemComponents returns false only when the input is empty and has no
                // separator.
                var result = new List<IFileSystemItemInfo>();

                return Task.FromResult<IList<IFileSystemItemInfo>>(result);
            }
            else
            {
                List<IFileSystem> systems;
                // For example, "docs:a\b.txt" looks up "docs" and queries each system with
                // "a\b.txt", while "docs" alone queries with an empty path.
                if (_fileSystems.TryGetValue(fileSystemName, out systems))
                {
                    // Optain list of task of queries.
                    var taskList = new List<Task<IList<IFileSystemItemInfo>>>();
                    foreach (var system in systems)
                    {
                        // Every query is started before any result is read.
                        taskList.Add(system.GetItemsAsync(fileSystemPath));
                    }


                    // Join all results into one.
                    var result = new List<IFileSystemItemInfo>();
                    foreach (var task in taskList)
                    {
                        // Result blocks until each task finishes, in list order. A faulted task
                        // throws an AggregateException here, on the caller's thread.
                        result.AddRange(task.Result);
                    }

                    // All waiting has already happened, so the combined list is returned as an
                    // already completed task.
                    return Task.FromResult<IList<IFileSystemItemInfo>>(result);
                }
                else
                {
                    // No file system is registered under this name.
                    var result = new List<IFileSystemItemInfo>();

                    return Task.FromResult<IList<IFileSystemItemInfo>>(result);
                }
                
            }
        }

        /// <summary>
        /// Calculates the file system name and the file system path correspondingly.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="fileSystemName">The file system name.</param>
        /// <param name="fileSystemPath">The path within the file system.</param>
        private bool GetFileSystemComponents(string input, out string fileSystemName, out string fileSystemPath)
        {
            // Only the first separator splits, so "a:b:c" gives the name "a" and the path "b:c".
            int pos = input.IndexOf(FileSystem.VolumeSeparatorChar);
            if (pos != -1)
            {
                fileSystemName = input.Substring(0, pos);
                fileSystemPath = input.Substring(pos + 1);

                return true;
            }
            else
            {
                // Without a separator, the whole input becomes the name and the inner path is
                // empty.
                fileSystemName = input;
                fileSystemPath = string.Empty;

                return !string.IsNullOrEmpty(fileSystemName);
            }
        }
    }
}
