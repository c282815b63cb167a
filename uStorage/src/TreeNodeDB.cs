/*
 * Plain tree node record whose public fields hold a name, a kind, a collection type, child nodes
 * and an attached object, and each Get method returns its field unchanged. The class does not
 * declare ITreeNode itself, but a subclass that does, such as VirtualFolderNode, gets these
 * methods as its implementation.
 */
using uCoreServices.TreeView;

namespace uStorage;

public class TreeNodeDB
{
    // ITreeNode //
    public string Name;
    public uTreeNodeKind NodeKind;
    public CollectionType CollectionType;
    public List<ITreeNode> Nodes;

    public object Object;
  
    // Extension //
    public string Tag;
    public bool Customizable;

    // ITreeNode //
    public string GetName()
    {
        return Name;
    }
    public uTreeNodeKind GetNodeKind()
    {
        return NodeKind;
    }
    public CollectionType GetCollectionType()
    {
        return CollectionType;
    }
    public List<ITreeNode> GetNodes()
    {
        return Nodes;
    }
    public object GetObject()
    {
        return Object;
    }
}
