/*
 * Lists the kinds of tree node, numbered upward from Root at zero.
 */
namespace uCoreServices.TreeView
{
    public enum uTreeNodeKind
    {
        /// <summary>
        /// Root is zero, so an unassigned uTreeNodeKind value reads as Root.
        /// </summary>
        Root=0,
        Section,
        Element,
        Node,
        Folder,
        Folders,
        Data
    }
}
