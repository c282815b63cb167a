using Calretec.Models;
using Calretec.UI;
using uCoreServices.FAL;
using uCoreServices.TreeView;
using uStorage;
using uStorage.Data;

namespace Calretec.BusinessLogic
{
    /// <summary>
    /// The library tree: the fixed sections, the memory cards and cameras, the albums (the
    /// folders and albums under "My albums") and the folders on disk; the photo tabs of the
    /// navigation bar and the place the navigation starts from.
    /// </summary>
    public static class LibraryTree
    {
        public static Node_Photos Photos { get; } = new Node_Photos { Name = ResourceStrings.Tree.Photos };

        public static Node_Years Years { get; } = new Node_Years { Name = ResourceStrings.Tree.Years };

        public static Node_Months Months { get; } = new Node_Months { Name = ResourceStrings.Tree.Months };

        public static Node_Events Events { get; } = new Node_Events { Name = ResourceStrings.Tree.Events };

        public static Node_Faces People { get; } = new Node_Faces { Name = ResourceStrings.Tree.People };

        public static Node_Places Places { get; } = new Node_Places { Name = ResourceStrings.Tree.Places };

        public static Node_Duplicates Duplicates { get; } = new Node_Duplicates { Name = ResourceStrings.Tree.Duplicates };

        public static Node_Trash Trash { get; } = new Node_Trash { Name = ResourceStrings.Tree.Trash };

        /// <summary>The safes (the protected items).</summary>
        public static Node_Protected Protected { get; } = new Node_Protected { Name = ResourceStrings.Tree.Protected };

        public static Node_ImportBrowser Import { get; } = new Node_ImportBrowser { Name = ResourceStrings.Buttons.Import };

        /// <summary>The navigation starts with all photos (the start page shows while the library holds none).</summary>
        public static Node_Base Start => Photos;

        /// <summary>The tabs of the navigation bar over the photos: years, months and all photos.</summary>
        public static List<Node_Base> PhotoTabs { get; } = new List<Node_Base> { Years, Months, Photos };

        /// <summary>
        /// The fixed sections: the duplicates only while the library holds some and the setting
        /// shows them; the safes beside the trash.
        /// </summary>
        public static List<Node_Base> Sections(InstanceExecutor executor)
        {
            var sections = new List<Node_Base> { Photos, Events, People, Places };
            if (uCoreServices.Settings.ProjectSettings.TreePanel.ShowNode_Duplicates && executor.GetDuplicate().Count > 0)
            {
                sections.Add(Duplicates);
            }
            sections.Add(Trash);
            sections.Add(Protected);
            sections.Add(Import);
            return sections;
        }

        /// <summary>The memory cards and cameras connected now.</summary>
        public static List<DriveNode> Devices()
        {
            return DriveInfoExt.GetDrivesInfo().Values
                .Where(d => d.StorageType == FALStorage.Removable || d.StorageType == FALStorage.Device)
                .Select(d => new DriveNode(d)).ToList();
        }

        /// <summary>The albums: "My albums" (the root folder) with its folders and albums.</summary>
        public static TreeNodeDB Albums(InstanceExecutor executor) => executor.GetTreeNode(executor.RootFolder);

        /// <summary>The folders and albums inside a folder of the albums tree.</summary>
        public static List<TreeNodeDB> Children(InstanceExecutor executor, TreeNodeDB node)
        {
            return (node.Nodes ?? new List<ITreeNode>()).Select(executor.GetTreeNode).Where(n => n != null).ToList();
        }

        /// <summary>The tabs for what the navigation shows: the photo tabs over one of them, none elsewhere.</summary>
        public static NavigationBarButtons ButtonsFor(object shown)
        {
            return shown is Node_Base node && PhotoTabs.Contains(node)
                ? new NavigationBarButtons(true, PhotoTabs, node)
                : new NavigationBarButtons(false, null, null);
        }

        /// <summary>The duplicate sets of the library, for the duplicates page.</summary>
        public static DuplicatesModel DuplicatesOf(InstanceExecutor executor)
        {
            var model = new DuplicatesModel();
            foreach (uStorage.Query.Duplicate duplicate in executor.GetDuplicate())
            {
                var item = new DuplicatesItem();
                item.Files.AddRange(duplicate.PictureFiles);
                model.Items.Add(item);
            }
            return model;
        }

        /// <summary>
        /// What a submitted search shows: the library object of a suggestion, or the items whose
        /// text matches (for a typed text and for a place name without an object).
        /// </summary>
        public static object SearchTarget(InstanceExecutor executor, SearchObject found)
        {
            DbBase item = found.Id != 0 ? executor.ObjectNullable(found.Id) : null;
            return item ?? SearchTarget(executor, found.Name);
        }

        public static object SearchTarget(InstanceExecutor executor, string text)
        {
            return string.IsNullOrWhiteSpace(text) ? null : executor.Search(text.Trim());
        }
    }
}
