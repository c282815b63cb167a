namespace uCoreServices.TreeView
{
    /// <summary>
    /// A fixed section of the sidebar tree (all photos, years, events …), known by its name like
    /// every fixed node, with the tree node it stands for.
    /// </summary>
    public abstract class Node_Base : TreeNodeBase
    {
        public ITreeNode TreeNode { get; set; }
    }
}
