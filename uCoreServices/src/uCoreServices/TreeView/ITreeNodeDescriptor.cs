/*
 * Describes a tree node: its name, kind, collection type, list of nodes and the Node_Base object
 * behind it.
 */
using System.Collections.Generic;

namespace uCoreServices.TreeView
{
    public interface ITreeNodeDescriptor
    {
        string GetName();
        uTreeNodeKind GetNodeKind();
        CollectionType GetCollectionType();
        List<ITreeNode> GetNodes();
        Node_Base GetObject();
    }
}
