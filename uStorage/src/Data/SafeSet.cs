/*
 * Persisted type with no members of its own; loading skips its constructor.
 */
using uCoreServices.TreeView;

namespace uStorage.Data
{
    [ProtoBuf.ProtoContract(SkipConstructor = true)]
    public sealed class SafeSet : DbBase, ITreeNodeItemsCount
    {
        public SafeSet()
        {
        }
    }
}
