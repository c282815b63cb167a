/*
 * Gives a tree node a Customizable flag that can be both read and set.
 */
namespace uCoreServices.TreeView
{
    public interface ITreeNodeCustomizable
    {
        bool Customizable { get; set; }

    }
}
