/*
 * Moves a virtual folder under another one and rewrites every stored path that lived under the old
 * location. The new path is the target's full name joined with the source's name. First paths,
 * live album condition paths and IdsByKey keys at or below the old path have the old prefix
 * swapped for the new one. Finally the node is detached from its parent, attached to the target,
 * and the target's children are re-sorted by path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using uStorage.Data;
using uCoreServices.TreeView;
using uCoreServices.FAL;

namespace uStorage.Command
{
    public class VirtualFolderNode_MoveFolder : BaseCommand
    {
        public VirtualFolderNode_MoveFolder(VirtualFolderNode source, VirtualFolderNode target) : base(null)
        {
            args = new List<object>() { source, target };
        }
        internal override void ExecuteCore()
        {
            VirtualFolderNode source = args[0] as VirtualFolderNode;
            VirtualFolderNode target = args[1] as VirtualFolderNode;
            // For example, a target whose full name is C:\Photos and a source named Trip give
            // C:\Photos\Trip.
            string targetnewpath = System.IO.Path.Combine(new DirectoryInfoExt((target.Object as FirstPath).Path).FullName, source.Name);
            string oldPath = (source.Object as FirstPath).Path;

            // Snapshots the first paths into a list before any SetPath call changes them.
            List<FirstPath> firstpaths = executor.Library.Index.GetFirstPaths().ToList();

            // First paths and condition paths are matched case-sensitively under the current
            // culture, while IdsByKey keys further down are matched ignoring case.
            foreach (var item in firstpaths.Where(a => a.Path.IsFolderOrBelow(oldPath, StringComparison.CurrentCulture)).ToList())
            {
                if (item.Path.Length > oldPath.Length)
                {
                    // Only the old prefix is replaced. With old path C:\A\B and new path C:\X\B,
                    // item C:\A\B\2021 becomes C:\X\B\2021, and an item equal to the old path gets
                    // C:\X\B itself.
                    string x = targetnewpath + item.Path.Substring(oldPath.Length, item.Path.Length - oldPath.Length);
                    executor.Library.Index.SetPath(item, x);
                }
                else
                {
                    executor.Library.Index.SetPath(item, targetnewpath);
                }
            }
            foreach (LiveAlbum j in executor.Library.Records.Values.OfType<LiveAlbum>())
            {
                // Each album's Conditions is locked while its paths are rewritten, and the
                // matching conditions are copied with ToList before they are edited.
                lock (j.Conditions)
                {                    
                    foreach (var router in (j.Conditions as List<LiveAlbumCondition>).Where(a => a.Path.IsFolderOrBelow(oldPath, StringComparison.CurrentCulture)).ToList())
                    {
                        if (router.Path.Length > oldPath.Length)
                        {
                            router.Path = targetnewpath + router.Path.Substring(oldPath.Length, router.Path.Length - oldPath.Length);
                        }
                        else
                        {
                            router.Path = targetnewpath;
                        }
                    }
                }                
            }

            string lowerTargetnewpath;
            // Keys are snapshotted with ToList because the loop removes and adds entries in the
            // same dictionary.
            foreach (string item in executor.Library.Index.IdsByKey.Keys.Where(a => a.IsFolderOrBelow(oldPath, StringComparison.OrdinalIgnoreCase)).ToList())
            {
                lowerTargetnewpath = item;
                if (lowerTargetnewpath.Length > oldPath.Length)
                {
                    // The suffix taken from the old key is lower-cased together with the new
                    // prefix, so the whole stored key is lower case.
                    lowerTargetnewpath = (targetnewpath + lowerTargetnewpath.Substring(oldPath.Length, lowerTargetnewpath.Length - oldPath.Length)).ToLower();
                }
                else
                {
                    lowerTargetnewpath = targetnewpath.ToLower();
                }
                // Each entry is moved: its ID is read, the old key is removed, and then the ID is
                // stored under the new key.
                int id = executor.Library.Index.IdsByKey[item];
                executor.Library.Index.IdsByKey.Remove(item, out _);
                // The moved key takes this ID, replacing any entry already under it.
                executor.Library.Index.IdsByKey[lowerTargetnewpath] = id;
            }

            // The source is detached only if Folders_GetParent finds a parent, but it is appended
            // to the target either way.
            VirtualFolderNode preNode = executor.Folders_GetParent(executor.VirtualFolders as VirtualFolderNode, source);
            if (preNode != null)
            {
                preNode.Nodes.Remove(source);
            }
            target.Nodes.Add(source);
            // Keeps the target's children ordered by their first path's Path, using string
            // CompareTo, which is culture-sensitive.
            target.Nodes.Sort((a, b) =>
            {
                return (((VirtualFolderNode)a).Object as FirstPath).Path.CompareTo((((VirtualFolderNode)b).Object as FirstPath).Path);
            });
        }
    }
}
