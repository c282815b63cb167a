/*
 * Builds the folder tree's top-level nodes and returns the thumbnails shown for a chosen folder
 * node. TreeView_BuildFolders creates one VirtualFolderNode per first path that at least one
 * picture file references, stamps it with the directory's dates and sorts the nodes by the
 * tree-panel setting. VirtualFolder_GetContent then takes such a node and collects its pictures
 * through the IdsByName index, either from that folder alone or from its whole subtree.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System;
using System.Linq;
using uStorage.Data;
using uStorage.Data.SmartAlbumValues;
using uCoreServices;
using uCoreServices.Enumerations;
using uCoreServices.TreeView;
using uCoreServices.Interfaces;
using uStorage.ViewModel;

using DateTime = System.DateTime;
using uCoreServices.FAL;
using uStorage.Data.Albums;

namespace uStorage
{
    public partial class InstanceExecutor
    {
        /// <summary>
        /// Заполняет Nodes узла foldersNode папками, расширяя его
        /// </summary>
        internal void TreeView_BuildFolders(bool showFolders)
        {
            foldersNode.Nodes.Clear();
            // Picture ids are put in a set first, so each first path is looked up once, however
            // many files share it.
            var first_paths = Library.Index.PictureFiles.AsParallel().Select(x => x.Value.FirstpathId).ToHashSet().Select(FirstPath_ID_In_FirstPathDict).ToHashSet();
            foreach (var first_path in Library.Index.GetFirstPaths())
            {
                // First paths that no picture file refers to get no node.
                if (first_paths.Contains(first_path))
                {
                    // The node name is the last backslash-separated segment, e.g.
                    // "D:\Photos\2019\" gives "2019".
                    var parts = first_path.Original.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                    var new_node = new VirtualFolderNode
                    {
                        Name = parts[parts.Length - 1],
                        NodeKind = uTreeNodeKind.Folder,
                        Nodes = new List<ITreeNode>(),
                        Object = first_path,
                        Tag = null,
                        Parent = foldersNode
                    };
                    new_node.CollectionType = CollectionType.Image;
                    // Reading the directory can fail, for example when it no longer exists. The
                    // node then gets a fixed date of 2000-01-01, so it is still added and can
                    // still be sorted.
                    try
                    {
                        var DI = new DirectoryInfoExt(first_path.Original);
                        new_node.DateChanged = DI.LastWriteTime;
                        new_node.DateCreated = DI.CreationTime;
                    }
                    catch (Exception ex)
                    {
                        new_node.DateChanged = new_node.DateCreated = new DateTime(2000, 1, 1);
                    }
                    foldersNode.Nodes.Add(new_node);
                }
            }
            // Date puts the most recently changed folders first, DateInv the oldest first, and
            // ByName sorts by name without case. Any other setting puts the most recently created
            // folders first.
            if (DB.Instance.Settings.TreePanel.FoldersSort == Tree_SortAlbums.Date)
            {
                foldersNode.Nodes.Sort((a, b) => ((VirtualFolderNode)b).DateChanged.CompareTo(((VirtualFolderNode)a).DateChanged));
            }
            else if (DB.Instance.Settings.TreePanel.FoldersSort == Tree_SortAlbums.DateInv)
            {
                foldersNode.Nodes.Sort((a, b) => ((VirtualFolderNode)a).DateChanged.CompareTo(((VirtualFolderNode)b).DateChanged));
            }
            else if (DB.Instance.Settings.TreePanel.FoldersSort == Tree_SortAlbums.ByName)
            {
                foldersNode.Nodes.Sort((a, b) => string.Compare(((VirtualFolderNode)a).Name, ((VirtualFolderNode)b).Name, StringComparison.CurrentCultureIgnoreCase));
            }
            else
            {
                foldersNode.Nodes.Sort((a, b) => ((VirtualFolderNode)b).DateCreated.CompareTo(((VirtualFolderNode)a).DateCreated));
            }

            foldersNode.Nodes.RemoveAll(x => ((VirtualFolderNode)x).NodeKind == uTreeNodeKind.Data);
            // Nodes whose creation date equals uCoreServices.Data.DefaultDateTime are removed
            // after sorting.
            foldersNode.Nodes.RemoveAll(x => ((VirtualFolderNode)x).DateCreated == uCoreServices.Data.DefaultDateTime);
        }


        /// <summary>
        /// Извлекает из объекта контент для сетки.
        /// </summary>
        public List<IThumbObject> VirtualFolder_GetContent(VirtualFolderNode node, bool nested)
        {
            if (node.Object == null)
                return new List<IThumbObject>();

            // The nested search matches the folder's own key and every key below it. For example,
            // "d:\photos" matches "d:\photos\2019" but not "d:\photos2", because the prefix check
            // needs the trailing backslash.
            if (nested)
            {
                // The key is lowercased and stripped of surrounding backslashes to match the form
                // of the keys in IdsByName.
                string searchText = node.Object.ToString().ToLowerInvariant().Trim('\\');
                IEnumerable<FirstPath> temp = Library.Index.IdsByName.Where(x =>
                {
                    return x.Key == searchText || x.Key.StartsWith(searchText + "\\");
                }).Select(x => FirstPath_ID_In_FirstPathDict(x.Value));
                return Folders_GetPicturesByFirstPath(temp.ToList()).Values.SelectMany(x => x).Cast<IThumbObject>().ToList();
            }
            else
            {
                // Without nesting, the result holds the node's child nodes, followed by the
                // pictures stored directly in this folder when its key is found.
                var nodes = node.Nodes.ToList().Cast<IThumbObject>();
                string searchText = node.Object.ToString().ToLowerInvariant().Trim('\\');
                if (Library.Index.IdsByName.TryGetValue(searchText, out int id))
                {
                    var first_path_folder = Obj(id);
                    nodes = nodes.Concat(Folders_GetPicturesByFirstPath(new List<FirstPath> { first_path_folder as FirstPath }).Values.SelectMany(x => x).Cast<IThumbObject>());
                }
                return nodes.ToList();
            }
        }

        /// <summary>
        /// Returns null when the object for the id is not a FirstPath.
        /// </summary>
        private FirstPath FirstPath_ID_In_FirstPathDict(int id)
        {
            return Obj(id) as FirstPath;
        }
    }
}
