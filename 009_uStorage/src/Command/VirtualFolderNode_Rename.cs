using System;
using System.Collections.Generic;
using System.Linq;
using uStorage.Data;

namespace uStorage.Command
{
    public class VirtualFolderNode_Rename : BaseCommand
    {
        public VirtualFolderNode_Rename(String path, String newName) : base()
        {
            _params = new List<object>() { path, newName };
        }
        internal override void Execute()
        {
            string path = _params[0].ToString();
            // Paths shorter than four characters or starting with 0\ are taken as a root and left
            // alone.
            if (path.Length < 4 || path.StartsWith("0\\")) // if root
                return;
            // Only the last segment is replaced. Example: C:\Pics\Old with name New gives
            // C:\Pics\New.
            string newName = path.Substring(0, path.LastIndexOf('\\')) + "\\" + _params[1].ToString();


            string oldpath;
            // The prefix match ignores case, so a FirstPath whose path differs only in case is
            // renamed as well.
            foreach (FirstPath item in Library.Index.GetFirstPaths())
            {
                if (item.Path.StartsWith(path, StringComparison.OrdinalIgnoreCase))
                {
                    if (item.Path.Length > path.Length)
                    {
                        // The tail after the old prefix is kept, so subfolders follow the rename.
                        oldpath = newName + item.Path.Substring(path.Length, item.Path.Length - path.Length);
                        Library.Index.SetPath(item, oldpath);
                    }
                    else
                    {
                        Library.Index.SetPath(item, newName);
                    }
                }
            }
            foreach (LiveAlbum obj1 in Library.AllObjects().OfType<LiveAlbum>())
            {
                // The lock on Conditions keeps other users of the list out while paths are
                // rewritten.
                lock (obj1.Conditions)
                {
                    foreach (LiveAlbumCondition item in obj1.Conditions as List<LiveAlbumCondition>)
                    {
                        if (item.Path.StartsWith(path, StringComparison.OrdinalIgnoreCase))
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
            // Keys are copied to a list first because entries are removed and added during the
            // loop.
            foreach (string item in Library.Index.LowerPaths.Keys.ToList())
            {
                if (item.StartsWith(path, StringComparison.OrdinalIgnoreCase))
                {
                    lowerpath = item;
                    if (lowerpath.Length > path.Length)
                    {
                        lowerpath = (newName + lowerpath.Substring(path.Length, lowerpath.Length - path.Length)).ToLower();
                    }
                    else
                    {
                        lowerpath = newName.ToLower();
                    }
                    id = Library.Index.LowerPaths[item];
                    Library.Index.LowerPaths.Remove(item, out _);
                    // If the new key already exists, TryAdd leaves the old entry and this ID is
                    // lost.
                    Library.Index.LowerPaths.TryAdd(lowerpath, id);
                }
            }
        }
    }
}
