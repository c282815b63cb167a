/*
 * Removes a folder root and everything below it from the library. First paths at or below the
 * given path are matched ignoring case, and their picture files are deleted from the database. The
 * first paths are then dropped from the index, and the given node is cut out of the virtual folder
 * tree. When no first path matches, nothing is changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using uCoreServices.TreeView;
using uStorage.Data;

namespace uStorage.Command
{
    public class RemoveFirstPathCommand : BaseCommand
    {
        public RemoveFirstPathCommand(string path, VirtualFolderNode node) : base(null)
        {
            args = new List<object>() { path, node };
        }
        internal override void ExecuteCore()
        {
            string path = args[0].ToString().ToLower();
            VirtualFolderNode node = args[1] as VirtualFolderNode;

            List<int> ids = executor.Library.Index.GetFirstPaths().Where(a => a.Path.IsFolderOrBelow(path, StringComparison.OrdinalIgnoreCase)).Select(a => a.ID).ToList();

            HashSet<int> associateFilesId = new HashSet<int>(ids);

            if (associateFilesId.Count > 0)
            {
                // Picture files are chosen by FirstpathId against the collected ID set, before
                // those first paths are removed from the index.
                new PictureFile_DeleteFromDB(executor.Library.Index.PictureFiles.Where(a => associateFilesId.Contains(a.Value.FirstpathId)).Select(a => a.Value).ToList()).Redo();
                ids.Select(a => executor.Obj(a) as FirstPath).ForEach(a => executor.Library.Index.RemoveFirstPath(a));
                RemoveFromList((executor.VirtualFolders as VirtualFolderNode).Nodes, node);
            }
        }

        /// <summary>
        /// Runs a depth-first search that compares the direct children by reference, then recurses
        /// into each child's Nodes. It stops at the first removal, so at most one node is taken
        /// out.
        /// </summary>
        bool RemoveFromList(List<ITreeNode> target, VirtualFolderNode node)
        {
            foreach (var item in target)
            {
                if (item == node)
                {
                    target.Remove(node);
                    // Returning right after Remove keeps the foreach from going on over a list it
                    // has just changed.
                    return true;
                }
            }
            for (int i = 0; i < target.Count; i++)
            {
                if (RemoveFromList((target[i] as VirtualFolderNode).Nodes, node))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
