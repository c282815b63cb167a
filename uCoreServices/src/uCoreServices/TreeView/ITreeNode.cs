namespace uCoreServices.TreeView
{
    /// <summary>
    /// Anything that can stand as a node of the sidebar tree: library objects, folder nodes and
    /// the fixed sections.
    /// </summary>
    public interface ITreeNode
    {
    }

    /// <summary>
    /// Tree nodes that show a number (or a marker) beside their name.
    /// </summary>
    public interface ITreeNodeItemsCount
    {
    }

    /// <summary>
    /// The number shown beside a tree node; Graphical shows a marker instead of the count.
    /// </summary>
    public class TreeNodeNumber
    {
        public int Count;
        public bool Graphical;
    }
}
