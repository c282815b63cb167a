namespace uCoreServices.TreeView
{
    /// <summary>
    /// A fixed section of the sidebar tree (all photos, years, events …), with its name and the
    /// tree node it stands for.
    /// </summary>
    public abstract class Node_Base : ITreeNode
    {
        public string Name { get; set; }
        public ITreeNode TreeNode { get; set; }
    }
}
