/*
 * Renames a virtual folder by replacing the last segment of its path. The new prefix is applied to
 * every first path, live album condition path and IdsByKey key at or below the old path, always
 * matching case-insensitively. The tree nodes themselves are not touched, only the stored paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using uStorage.Data;

namespace uStorage.Command
{
    public class VirtualFolderNode_Rename : BaseCommand
    {
        public VirtualFolderNode_Rename(String path, String newName) : base(null)
        {
            args = new List<object>() { path, newName };
        }
        internal override void ExecuteCore()
        {
            string path = args[0].ToString();
            // Paths shorter than four characters, or starting with "0\", are treated as roots and
            // left unchanged.
            if (path.Length < 4 || path.StartsWith("0\\")) // if root
                return;
            // Only the last segment changes, so path C:\Photos\Trip with new name Holiday gives
            // C:\Photos\Holiday.
            string newName = path.Substring(0, path.LastIndexOf('\\')) + "\\" + args[1].ToString();


            string oldpath;
            foreach (FirstPath item in executor.Library.Index.GetFirstPaths())
            {
                if (item.Path.IsFolderOrBelow(path, StringComparison.OrdinalIgnoreCase))
                {
                    if (item.Path.Length > path.Length)
                    {
                        // This swaps the prefix, so C:\Photos\Trip\Day1 becomes
                        // C:\Photos\Holiday\Day1. A first path equal to the folder itself becomes
                        // C:\Photos\Holiday.
                        oldpath = newName + item.Path.Substring(path.Length, item.Path.Length - path.Length);
                        executor.Library.Index.SetPath(item, oldpath);
                    }
                    else
                    {
                        executor.Library.Index.SetPath(item, newName);
                    }
                }
            }
            foreach (LiveAlbum liveAlbum in executor.Library.Records.Values.OfType<LiveAlbum>())
            {
                lock (liveAlbum.Conditions)
                {
                    // Conditions are edited in place, holding the album's lock on its list for the
                    // whole pass.
                    foreach (LiveAlbumCondition item in liveAlbum.Conditions as List<LiveAlbumCondition>)
                    {
                        if (item.Path.IsFolderOrBelow(path, StringComparison.OrdinalIgnoreCase))
                        {
                            if (item.Path.Length > path.Length)
                            {
                                item.Path = newName + item.Path.Substring(path.Length, item.Path.Length - path.Length);
                            }
                            else
                            {
                                item.Path = newName;
                            }
                        }
                    }
                }
            }

            string lowerpath;
            int id;
            // Keys are copied with ToList because matching entries are removed and re-added during
            // the loop.
            foreach (string item in executor.Library.Index.IdsByKey.Keys.ToList())
            {
                if (item.IsFolderOrBelow(path, StringComparison.OrdinalIgnoreCase))
                {
                    lowerpath = item;
                    if (lowerpath.Length > path.Length)
                    {
                        // The whole new key, including the suffix kept from the old key, is
                        // lower-cased before it is stored.
                        lowerpath = (newName + lowerpath.Substring(path.Length, lowerpath.Length - path.Length)).ToLower();
                    }
                    else
                    {
                        lowerpath = newName.ToLower();
                    }
                    id = executor.Library.Index.IdsByKey[item];
                    executor.Library.Index.IdsByKey.Remove(item, out _);
                    // The renamed key takes this ID, replacing any entry already under it.
                    executor.Library.Index.IdsByKey[lowerpath] = id;
                }
            }
        }
    }
}
