namespace uStorage
{
    public partial class DBSessionRead
    {
        /// <summary>A read session on the library (there is one library; its lock is shared).</summary>
        public DBSessionRead(DB library) : this()
        {
        }

        /// <summary>Runs the action inside a read session on the library.</summary>
        public static void Run(DB library, Action action) => Run(action);
    }

    public partial class DBSessionWrite
    {
        /// <summary>A write session on the library (there is one library; its lock is shared).</summary>
        public DBSessionWrite(DB library) : this()
        {
        }
    }

    public partial class InstanceExecutor
    {
        /// <summary>The full path of the picture's file.</summary>
        public string Pic_GetFullFilePath(Data.PictureFile file) => file.FullFilePath;

        /// <summary>Takes a folder tree built in the background as the tree of the library's folders.</summary>
        public void Folders_ApplyRebuiltTree(uCoreServices.TreeView.ITreeNode tree)
        {
            if (tree is VirtualFolderNode root && !ReferenceEquals(root, foldersNode))
            {
                foldersNode.Nodes = root.Nodes;
                foldersNode.Nodes.OfType<VirtualFolderNode>().ToList().ForEach(n => n.Parent = foldersNode);
            }
        }
    }
}

namespace uStorage.Data
{
    public partial class Face
    {
        /// <summary>Where the face comes from (found by the program, tagged by the user …).</summary>
        public GraphicProcessor.FaceOrigin Source => Origin;
    }

    /// <summary>Texts of the face origins.</summary>
    public static class FaceOriginText
    {
        /// <summary>The origin as a short text; empty when unknown.</summary>
        public static string Description(this GraphicProcessor.FaceOrigin origin) =>
            origin == GraphicProcessor.FaceOrigin.Unknown ? string.Empty : origin.ToString();
    }
}

namespace uStorage.ViewModel
{
    public partial class FaceViewModel
    {
        /// <summary>The id of the face shown.</summary>
        public int FaceId => Face?.ObjID ?? 0;
    }
}
