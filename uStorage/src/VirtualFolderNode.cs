/*
 * Virtual folder tree node that also acts as a thumbnail object with placeholder values: no url or
 * description, id 0 and the minimum date.
 */
using uCoreServices.Enumerations;
using uCoreServices.Interfaces;
using uCoreServices.TreeView;

namespace uStorage;

public class VirtualFolderNode : TreeNodeDB, ITreeNode, IThumbObject
{
    public VirtualFolderNode Parent;
    public DateTime DateCreated;
    public DateTime DateChanged;
    public Data.FirstPath FirstPath;

    /// <summary>
    /// Collects paths depth first: this node's Object when it is a FirstPath, then the paths of
    /// each VirtualFolderNode child. Other children are skipped, and Nodes must not be null.
    /// </summary>
    public List<Data.FirstPath> GetNestedPaths()
    {
        List<Data.FirstPath> paths = new List<Data.FirstPath>();

        if (Object is Data.FirstPath)
            paths.Add(Object as Data.FirstPath);

        Nodes.ForEach(node =>
        {
            if (node is VirtualFolderNode folder)
                paths.AddRange(folder.GetNestedPaths());
        });

        return paths;
    }

    // IThumbObject //
    public SpecialEffect GetEffectType()
    {
        return SpecialEffect.Folder;
    }

    public string GetDescription()
    {
        return null;
    }

    public string ThumbnailUrl
    {
        get { return null; }
    }

    public int ObjID
    {
        get { return 0; }
    }

    public DateTime SortDate
    {
        get { return DateTime.MinValue; }
    }
}
